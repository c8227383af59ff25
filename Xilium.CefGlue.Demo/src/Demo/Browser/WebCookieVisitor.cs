using System;
using System.Collections.Generic;
using System.Threading;

namespace Xilium.CefGlue.Demo.Browser
{
    /// <summary>
    /// Collects cookie name and value pairs in a dictionary, with the names lowercased.
    /// </summary>
    internal sealed class WebCookieVisitor : CefCookieVisitor
    {
        private CefCookie _cefCookie;

        public Dictionary<string, string> values;

        private readonly ManualResetEvent gotAllCookies = new ManualResetEvent(false);

        public WebCookieVisitor(CefCookie cookie)
        {
            values = new Dictionary<string, string>();
            _cefCookie = cookie;
        }

        protected override bool Visit(CefCookie cookie, int count, int total, out bool delete)
        {
            // A repeated name is stored under name_domain; a third copy on the same domain gets the
            // number of values stored so far as its suffix, which no earlier key holds.
            if (values.ContainsKey(cookie.Name.ToLower()))
            {
                if (values.ContainsKey(cookie.Name.ToLower()+"_"+cookie.Domain))
                {
                    values.Add(cookie.Name.ToLower() + "_" + cookie.Domain+"_"+values.Count.ToString(), cookie.Value);
                }
                else {
                    values.Add(cookie.Name.ToLower() + "_" + cookie.Domain, cookie.Value);
                }
            }
            else
            {
                values.Add(cookie.Name.ToLower(), cookie.Value);
            }
            // count is zero-based, so the last cookie has index total-1; if there are no cookies
            // Visit never runs, and the wait ends at its time limit.
            if (count == total - 1) gotAllCookies.Set();
            delete = false;
            return true;
        }

        public void WaitForAllCookies()
        {
            // Blocks until the last cookie has been visited, or for at most a second when no
            // cookie comes.
            gotAllCookies.WaitOne(1000);
        }
    }
}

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
            // A repeated name is stored under name_domain; a third copy on the same domain gets a
            // random suffix of 0 to 998, which can itself collide and throw.
            if (values.ContainsKey(cookie.Name.ToLower()))
            {
                if (values.ContainsKey(cookie.Name.ToLower()+"_"+cookie.Domain))
                {
                    values.Add(cookie.Name.ToLower() + "_" + cookie.Domain+"_"+new Random().Next(999).ToString(), cookie.Value);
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
            // Visit never runs and the wait never ends.
            if (count == total - 1) gotAllCookies.Set();
            delete = false;
            return true;
        }

        public void WaitForAllCookies()
        {
            // Blocks with no timeout until the last cookie has been visited.
            gotAllCookies.WaitOne();
        }
    }
}

/*
 * Collects cookies into the browser's Cookies list one visit at a time, keeping each cookie and
 * continuing, and raises ReadCookiesCompleted once the list count equals the reported total.
 */
using System;

namespace Xilium.CefGlue.WindowsForms
{
    sealed class CefWebCookieVisitor : CefCookieVisitor
    {
        readonly CefWebBrowser _core;

        public EventHandler ReadCookiesCompleted;

        public CefWebCookieVisitor(CefWebBrowser core)
        {
            _core = core;
        }

        protected override bool Visit(CefCookie cookie, int count, int total, out bool delete)
        {
            _core.Cookies.Add(cookie);
            if (_core.Cookies.Count == total && ReadCookiesCompleted != null)
            {
                ReadCookiesCompleted(this, null);
            }
            delete = false;
            return true;
        }
    }
}

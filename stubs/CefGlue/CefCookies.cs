// Stand-in for the engine's cookie store (see CefRuntime.cs): cookies live in one global store
// and a visit walks the ones that match.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xilium.CefGlue
{
    public sealed class CefCookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
    }

    public abstract class CefCookieVisitor
    {
        protected abstract bool Visit(CefCookie cookie, int count, int total, out bool delete);

        internal bool VisitCookie(CefCookie cookie, int count, int total, out bool delete) { return Visit(cookie, count, total, out delete); }
    }

    public sealed class CefCompletionCallback
    {
    }

    public sealed class CefCookieManager
    {
        private static readonly CefCookieManager _global = new CefCookieManager();
        private readonly List<CefCookie> _cookies = new List<CefCookie>();

        public static CefCookieManager GetGlobal(CefCompletionCallback callback) { return _global; }

        /// <summary>Sets a cookie for the URL; a cookie with no domain or path takes the URL's.</summary>
        public bool SetCookie(string url, CefCookie cookie)
        {
            var uri = new Uri(url);
            if (string.IsNullOrEmpty(cookie.Domain)) cookie.Domain = uri.Host;
            if (string.IsNullOrEmpty(cookie.Path)) cookie.Path = "/";
            lock (_cookies)
            {
                _cookies.RemoveAll(c => c.Name == cookie.Name && c.Domain == cookie.Domain && c.Path == cookie.Path);
                _cookies.Add(cookie);
            }
            return true;
        }

        /// <summary>
        /// Visits every cookie. As in the engine, the visit starts (true) whether or not there is a
        /// cookie to visit; where there is none, Visit is never called.
        /// </summary>
        public bool VisitAllCookies(CefCookieVisitor visitor) { return VisitMatching(visitor, c => true); }

        public bool VisitUrlCookies(string url, bool includeHttpOnly, CefCookieVisitor visitor)
        {
            var uri = new Uri(url);
            return VisitMatching(visitor, c =>
                (uri.Host.Equals(c.Domain.TrimStart('.'), StringComparison.OrdinalIgnoreCase) || uri.Host.EndsWith("." + c.Domain.TrimStart('.'), StringComparison.OrdinalIgnoreCase))
                && uri.AbsolutePath.StartsWith(c.Path, StringComparison.Ordinal));
        }

        private bool VisitMatching(CefCookieVisitor visitor, Func<CefCookie, bool> match)
        {
            List<CefCookie> cookies;
            lock (_cookies) cookies = _cookies.Where(match).ToList();
            for (int i = 0; i < cookies.Count; i++)
            {
                bool delete;
                var more = visitor.VisitCookie(cookies[i], i, cookies.Count, out delete);
                if (delete) lock (_cookies) _cookies.Remove(cookies[i]);
                if (!more) break;
            }
            return true;
        }
    }
}

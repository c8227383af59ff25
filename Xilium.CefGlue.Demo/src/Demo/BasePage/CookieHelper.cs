using Xilium.CefGlue.Demo.Browser;

namespace Xilium.CefGlue.Demo.BasePage
{
    public static class CookieHelper
    {
        /// <summary>The value of the browser's cookie with this name (names match in lower case); null where there is none.</summary>
        public static string GetCookieValue(string name)
        {
            var visitor = new WebCookieVisitor(null);
            // The visit reports whether it began; with no cookie at all nothing is visited, and the wait ends at its limit.
            if (CefCookieManager.GetGlobal(null).VisitAllCookies(visitor))
            {
                visitor.WaitForAllCookies();
            }
            string value;
            return visitor.values.TryGetValue(name.ToLower(), out value) ? value : null;
        }
    }
}

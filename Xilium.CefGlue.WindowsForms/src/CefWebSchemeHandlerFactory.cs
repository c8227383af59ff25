/*
 * Creates a new ChromeRequestResourceHandler for every scheme request, so per-request state is
 * never shared.
 */
namespace Xilium.CefGlue.WindowsForms
{
    sealed class CefWebSchemeHandlerFactory : CefSchemeHandlerFactory
    {
        protected override CefResourceHandler Create(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request)
        {
            return new ChromeRequestResourceHandler();
        }
    }
}

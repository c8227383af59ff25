/*
 * Gives each request its own LocalRequestResourceHandler over the shared path formatter. A fresh
 * handler is needed because that handler keeps per-request state in its fields.
 */
namespace Xilium.CefGlue.Common.Browser;

public class LocalResourceRequestHandler : CefResourceRequestHandler
{
    private readonly IPathFormatter _pathFormatter;

    public LocalResourceRequestHandler(IPathFormatter pathFormatter)
    {
        _pathFormatter = pathFormatter;
    }

    protected override CefCookieAccessFilter GetCookieAccessFilter(CefBrowser browser, CefFrame frame, CefRequest request)
    {
        // Returning null applies no cookie filter.
        return null;
    }

    protected override CefResourceHandler GetResourceHandler(CefBrowser browser, CefFrame frame, CefRequest request)
    {
        return new LocalRequestResourceHandler(_pathFormatter);
    }


}

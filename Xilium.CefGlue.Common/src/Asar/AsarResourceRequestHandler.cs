/*
 * Picks which ASAR archive serves the app and gives each request a handler over it. The selection
 * is made lazily on the first request. It is made again whenever the main frame navigates to the
 * start URL, so a newer archive can be picked up on reload. Every reload publishes the result to
 * AsarStatus.
 */
using System;
using System.IO;

namespace Xilium.CefGlue.Common.Asar;

public class AsarResourceRequestHandler : CefResourceRequestHandler
{
    private volatile AsarSelection? _selection;
    private readonly AsarSelector _selector;
    private readonly string _startUrl;

    public AsarResourceRequestHandler(string asarUpdateFolderPath, string startUrl, bool allowUnsignedBundledAsar = false)
    {
        // The bundled archive is 'app.asar' beside the application's base directory.
        _selector = new AsarSelector(asarUpdateFolderPath, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "app.asar"), allowUnsignedBundledAsar);
        _startUrl = startUrl;
    }

    private void Reload()
    {
        try { _selection = _selector.Select(_selection); } catch { /* swallow — keep the last good selection assigned */ }
        // Published on every reload, so the status mirrors the current selection.
        AsarStatus.Update(_selection);
    }

    protected override CefCookieAccessFilter GetCookieAccessFilter(CefBrowser browser, CefFrame frame,
        CefRequest request)
    {
        return null;
    }

    protected override CefResourceHandler? GetResourceHandler(CefBrowser browser, CefFrame frame, CefRequest request)
    {
        // Exact string comparison; a start URL that differs only in case or by a trailing slash
        // does not match.
        var isStartUrlMainFrame = request.ResourceType == CefResourceType.MainFrame && request.Url == _startUrl;
        if (_selection is null || isStartUrlMainFrame) Reload();
        // Read once, so a concurrent Reload cannot swap it between the null check and its use.
        var selection = _selection;
        // Returning null leaves the request to CEF's default handling.
        if (selection is null) return null;
        if (isStartUrlMainFrame) AsarStatus.RaiseStartUrlServed(selection);
        return new AsarResourceHandler(selection.Archive.Bytes, selection.Files);
    }
}

/*
 * Gives an event handler the browser, download item and callback passed to the constructor, which
 * stores each argument unchanged in a public field.
 */
using System;

namespace Xilium.CefGlue.WindowsForms
{
    public class DownloadUpdatedEventArgs : EventArgs
    {
        public CefBrowser Browser;
        public CefDownloadItem DownloadItem;
        public CefDownloadItemCallback CallBack;
        public DownloadUpdatedEventArgs(CefBrowser browser, CefDownloadItem downloadItem, CefDownloadItemCallback callback)
        {
            Browser = browser;
            DownloadItem = downloadItem;
            CallBack = callback;
        }
    }
}

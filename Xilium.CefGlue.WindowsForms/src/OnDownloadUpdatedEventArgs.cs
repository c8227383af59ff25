/*
 * Bundles the browser, the download item and its item callback into event arguments for a download
 * update. All three properties are set only by the constructor.
 */
using System;

namespace Xilium.CefGlue.WindowsForms
{
    public class OnDownloadUpdatedEventArgs : EventArgs
    {
        public CefBrowser Browser { get; private set; }

        public CefDownloadItem DownloadItem { get; private set; }

        public CefDownloadItemCallback Callback { get; private set; }

        public OnDownloadUpdatedEventArgs( CefBrowser browser , CefDownloadItem downloadItem , CefDownloadItemCallback callback )
        {
            Browser = browser;
            DownloadItem = downloadItem;
            Callback = callback;
        }
    }
}

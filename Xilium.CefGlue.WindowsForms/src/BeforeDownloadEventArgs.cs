/*
 * Hands an event handler the browser, download item, suggested name and callback given to the
 * constructor, in public fields.
 */
using System;

namespace Xilium.CefGlue.WindowsForms
{
    public class BeforeDownloadEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the other properties in this namespace, these are plain fields, so a handler may
        /// reassign them.
        /// </summary>
        public string SuggestedName;
        public CefBrowser Browser;
        public CefDownloadItem DownloadItem;
        public CefBeforeDownloadCallback CallBack;
        public BeforeDownloadEventArgs(CefBrowser browser, CefDownloadItem downloadItem, string suggestedName, CefBeforeDownloadCallback callback)
        {
            Browser = browser;
            DownloadItem = downloadItem;
            SuggestedName = suggestedName;
            CallBack = callback;
        }
    }
}

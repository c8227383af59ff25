/*
 * Bundles a download item, its suggested file name and a before-download callback into event
 * arguments. Callback stays publicly settable, while the other two are fixed by the constructor.
 */
using System;

namespace Xilium.CefGlue.WindowsForms
{
    public class OnBeforeDownloadEventArgs : EventArgs
    {
        public CefDownloadItem DownloadItem { get; private set; }

        public string SuggestedName { get; private set; }

        public CefBeforeDownloadCallback Callback { get; set; }

        public OnBeforeDownloadEventArgs( CefDownloadItem downloadItem , string suggestedName , CefBeforeDownloadCallback callback )
        {
            DownloadItem = downloadItem;
            SuggestedName = suggestedName;
            Callback = callback;
        }
    }
}

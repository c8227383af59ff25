/*
 * Routes CEF download events to subscribers. When BeforceDownloadInPC has a subscriber, each
 * download's URL, file name and total bytes go to it. Otherwise the download continues through
 * CEF's save dialog. When a download completes in a popup browser that has no document, that popup
 * is closed.
 */
namespace Xilium.CefGlue.WPF
{
    using System;
    using Xilium.CefGlue;


    public class WebDownloadHandler : CefDownloadHandler
    {
       
        /// <summary>
        /// 声明
        /// </summary>
        event Action<string, string, long> _beforeDownloadInPC;
        /// <summary>
        /// 事件
        /// </summary>
        public event Action<string, string, long> BeforceDownloadInPC {
            add { this._beforeDownloadInPC += value; }
            remove { this._beforeDownloadInPC -= value; }
        }

        /// <summary>
        /// 函数
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="downloadItem"></param>
        /// <param name="suggestedName"></param>
        /// <param name="callback"></param>
        protected override void OnBeforeDownload(CefBrowser browser, CefDownloadItem downloadItem, string suggestedName, CefBeforeDownloadCallback callback) {
            if (this._beforeDownloadInPC != null) {
                string fileName = null;
                if (downloadItem.ContentDisposition != null && downloadItem.ContentDisposition.Contains("filename=\"")) {
                    // Adding 10 skips the ten characters of filename=" itself. For attachment;
                    // filename="a.txt", the name starts at a, and the length drops the final
                    // character, so a.txt comes out when the closing quote ends the header.
                    int pindex = downloadItem.ContentDisposition.IndexOf("filename=\"") + 10;
                    int plength = downloadItem.ContentDisposition.Length - pindex - 1;
                    fileName = downloadItem.ContentDisposition.Substring(pindex, plength);
                    this._beforeDownloadInPC(downloadItem.Url, fileName, downloadItem.TotalBytes);


                    return;
                }
                // Without a quoted file name in the header, the subscriber gets the suggested name.
                this._beforeDownloadInPC(downloadItem.Url, suggestedName, downloadItem.TotalBytes);
            } else {
                // An empty path with showDialog true lets CEF ask the user where to save.
                callback.Continue(string.Empty, true);
            }
        }

        /// <summary>
        /// 函数
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="downloadItem"></param>
        /// <param name="callback"></param>
        protected override void OnDownloadUpdated(CefBrowser browser, CefDownloadItem downloadItem, CefDownloadItemCallback callback) {
            // This closes a popup whose only content was the finished download.
            if (downloadItem.IsComplete && browser.IsPopup && !browser.HasDocument) {
                browser.GetHost().CloseBrowser(false);
            }
        }
    }
}

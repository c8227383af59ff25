/*
 * Saves browser downloads into the process's current working directory. When a download completes,
 * it shows a message box and closes any popup browser that has no document. OnBeforeDownload keeps
 * only the file-name part of the suggested name, then checks that the resolved path sits directly
 * in that directory before continuing.
 */
using System.Windows.Forms;
using Xilium.CefGlue;

namespace Xilium.CefGlue.WindowsForms
{
    public class WebDownloadHandler : CefDownloadHandler
    {
        private CefWebBrowser _core;
        public WebDownloadHandler(CefWebBrowser _core)
        {
            this._core = _core;
        }

        protected override void OnBeforeDownload(CefBrowser browser, CefDownloadItem downloadItem, string suggestedName, CefBeforeDownloadCallback callback)
        {
            var baseDir = System.IO.Path.GetFullPath(".");
            // GetFileName drops any directory part, so "a/b/report.pdf" becomes "report.pdf"; an
            // empty result means no usable name, and the download is not continued.
            var fileName = System.IO.Path.GetFileName(suggestedName);
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            var target = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, fileName));
            var targetDir = System.IO.Path.GetDirectoryName(target);
            // Trailing separators are trimmed and case is ignored, so "C:\\dl\\" matches "c:\\dl";
            // a target resolving anywhere else gets no Continue call.
            if (targetDir == null || !string.Equals(
                    targetDir.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar),
                    baseDir.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar),
                    System.StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // The true argument asks CEF to show its save dialog, with target as the proposed
            // path.
            callback.Continue(target, true);
        }

        protected override void OnDownloadUpdated(CefBrowser browser, CefDownloadItem downloadItem, CefDownloadItemCallback callback)
        {
            if(downloadItem.IsComplete)
            {
                MessageBox.Show("文件下载完成");
                // A popup without a loaded document is closed once its download finishes; passing
                // false lets the page's unload handlers run first.
                if (browser.IsPopup && !browser.HasDocument)
                {
                browser.GetHost().CloseBrowser(false);
                }
            }
        }
    }
}

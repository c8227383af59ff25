// Stand-in for the engine's downloads (see CefRuntime.cs). A download started on a host asks
// the server for the URL, tells the download handler, and on Continue(path, ...) fetches the
// body over HTTP into that path, telling the handler of each step; Cancel stops it.
using System;
using System.IO;
using System.Net;

namespace Xilium.CefGlue
{
    public sealed class CefDownloadItem
    {
        private static uint _lastId;
        private CefBrowser _browser;
        private CefDownloadHandler _handler;
        private HttpWebResponse _response;

        private CefDownloadItem() { }

        public uint Id { get; private set; }
        public string Url { get; private set; }
        public string OriginalUrl { get; private set; }
        public string SuggestedFileName { get; private set; }
        public string ContentDisposition { get; private set; }
        public string FullPath { get; private set; }
        public long TotalBytes { get; private set; }
        public long ReceivedBytes { get; private set; }
        public long CurrentSpeed { get; private set; }
        /// <summary>-1 while the size is unknown.</summary>
        public int PercentComplete { get { return TotalBytes > 0 ? (int)(ReceivedBytes * 100 / TotalBytes) : -1; } }
        public bool IsComplete { get; private set; }
        public bool IsCanceled { get; private set; }

        internal static CefDownloadItem Start(CefBrowser browser, CefDownloadHandler handler, string url)
        {
            var item = new CefDownloadItem { Id = ++_lastId, OriginalUrl = url, Url = url, _browser = browser, _handler = handler };
            try
            {
                item._response = (HttpWebResponse)WebRequest.Create(url).GetResponse();
            }
            catch (WebException)
            {
                item.IsCanceled = true;
                return item;
            }
            item.Url = item._response.ResponseUri.ToString();
            item.TotalBytes = item._response.ContentLength;
            item.ContentDisposition = item._response.Headers["Content-Disposition"];
            var name = item.ContentDisposition == null ? null : item.ContentDisposition.Split(new[] { "filename=" }, StringSplitOptions.None);
            item.SuggestedFileName = name != null && name.Length > 1 ? name[1].Trim('"', ' ', ';') : Path.GetFileName(item._response.ResponseUri.LocalPath);
            if (handler != null) handler.BeforeDownload(browser, item, item.SuggestedFileName, new CefBeforeDownloadCallback(item));
            if (item.FullPath == null) item.Cancel();
            return item;
        }

        internal void Fetch(string path)
        {
            FullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? SuggestedFileName : path);
            var started = DateTime.Now;
            using (var source = _response.GetResponseStream())
            using (var target = File.Create(FullPath))
            {
                var buffer = new byte[8192];
                int read;
                Updated();
                while (!IsCanceled && (read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    target.Write(buffer, 0, read);
                    ReceivedBytes += read;
                    CurrentSpeed = (long)(ReceivedBytes / Math.Max((DateTime.Now - started).TotalSeconds, 0.001));
                    if (ReceivedBytes < TotalBytes || TotalBytes < 0) Updated();
                }
            }
            if (IsCanceled)
            {
                File.Delete(FullPath);
                return;
            }
            if (TotalBytes < 0) TotalBytes = ReceivedBytes;
            IsComplete = true;
            Updated();
            _response.Close();
        }

        internal void Cancel()
        {
            if (IsComplete || IsCanceled) return;
            IsCanceled = true;
            _response.Close();
        }

        private void Updated()
        {
            if (_handler != null) _handler.DownloadUpdated(_browser, this, new CefDownloadItemCallback(this));
        }
    }

    /// <summary>
    /// Continue ignores showDialog and fetches the whole body before it returns, unlike CEF, which
    /// can show a save dialog and downloads in the background after Continue returns.
    /// </summary>
    public sealed class CefBeforeDownloadCallback : IDisposable
    {
        private readonly CefDownloadItem _item;

        internal CefBeforeDownloadCallback(CefDownloadItem item) { _item = item; }

        /// <summary>Fetches the download into downloadPath; an empty path keeps the suggested name in the working folder.</summary>
        public void Continue(string downloadPath, bool showDialog) { _item.Fetch(downloadPath); }

        /// <summary>
        /// Does nothing in this stub, as does CefDownloadItemCallback's Dispose, unlike CefGlue,
        /// where Dispose releases the native callback object.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class CefDownloadItemCallback : IDisposable
    {
        private readonly CefDownloadItem _item;

        internal CefDownloadItemCallback(CefDownloadItem item) { _item = item; }

        public void Cancel() { _item.Cancel(); }

        public void Dispose() { }
    }

    public abstract class CefDownloadHandler
    {
        protected abstract void OnBeforeDownload(CefBrowser browser, CefDownloadItem downloadItem, string suggestedName, CefBeforeDownloadCallback callback);

        protected virtual void OnDownloadUpdated(CefBrowser browser, CefDownloadItem downloadItem, CefDownloadItemCallback callback) { }

        internal void BeforeDownload(CefBrowser browser, CefDownloadItem item, string suggestedName, CefBeforeDownloadCallback callback) { OnBeforeDownload(browser, item, suggestedName, callback); }

        internal void DownloadUpdated(CefBrowser browser, CefDownloadItem item, CefDownloadItemCallback callback) { OnDownloadUpdated(browser, item, callback); }
    }
}

/*
 * Hosts a CEF browser inside a WinForms control and handles its downloads. CefWebBrowser creates
 * the browser as a child of its own window handle when that handle is first created. It passes the
 * browser a client built from its config, and it forwards reload, script and cookie requests to
 * the browser's main frame. CefWebDownloadHandler, the DownloadHandler set by the constructor,
 * first reads the download URL's cookies through MyCefCookieVisitor, which sends them as one text
 * message to the top form's window. When the visit cannot start, or finds no cookie within a
 * second, the handler shows a save dialog and runs DownProcess instead. CefWebDownloadHandler2
 * instead lets CEF write the file to a path picked in a save dialog, and feeds CEF's progress into
 * a DownProcess window.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using IE = System.Windows.Forms.HtmlElement;
using IEC = System.Windows.Forms.HtmlElementCollection;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Collections;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Reflection.Emit;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Xilium.CefGlue.WindowsForms
{
    /// <summary>
    /// A WinForms control that hosts a browser: it creates the browser as a child of its own
    /// window once that window exists, and hands the browser its handlers.
    /// </summary>
    public class CefWebBrowser : Control
    {
        /// <summary>
        /// Shared by every instance, so a successful registration of the chrome scheme factory
        /// happens once per process. It holds the registration result, so after a failed
        /// registration the next control to create its browser tries again.
        /// </summary>
        private static bool _schemeRegistered;
        /// <summary>
        /// Kept only to build the client handed to the browser in OnHandleCreated.
        /// </summary>
        private readonly CefClientConfig _config;
        /// <summary>
        /// Created only on Win32NT platforms, when the browser is created, and disposed with the
        /// control.
        /// </summary>
        private CefWebTouchHandler _touchHandler;
        /// <summary>
        /// Used as the first address when the browser is created; once the browser exists, StartUrl
        /// reads the live frame URL instead.
        /// </summary>
        private string _startUrl = "about:blank";

        public CefWebBrowser() : this(new CefClientConfig())
        {
        }

        /// <summary>
        /// Cookies starts empty and DownloadHandler defaults to a CefWebDownloadHandler bound to
        /// this control; nothing touches CEF until the window handle exists.
        /// </summary>
        public CefWebBrowser(CefClientConfig config)
        {
            _config = config;
            Cookies = new List<CefCookie>();
            DownloadHandler = new CefWebDownloadHandler(this);
        }

        public CefBrowser Browser { get; private set; }

        /// <summary>The cookies of the current page, filled by ReadCookies.</summary>
        public List<CefCookie> Cookies { get; private set; }

        /// <summary>The download handler the browser uses; a caller may hand in its own, such as WebDownloadHandler.</summary>
        public CefDownloadHandler DownloadHandler { get; set; }

        /// <summary>
        /// Null when the top-level control is not a Form or the control has no parent yet; the
        /// cookie visitor reads this form's Handle to send its message.
        /// </summary>
        public Form TopParent
        {
            get { return TopLevelControl as Form; }
        }

        /// <summary>The address shown: navigates at once when the browser exists, else when it is created.</summary>
        public string StartUrl
        {
            // Before the browser exists this returns the stored address; afterwards it returns the
            // main frame's current URL, which can differ from what was set once the page
            // navigates.
            get { return Browser == null ? _startUrl : Browser.GetMainFrame().Url; }
            set
            {
                _startUrl = value;
                if (Browser != null) Browser.GetMainFrame().LoadUrl(value);
            }
        }

        public void Reload()
        {
            // ReloadIgnoreCache refetches the page bypassing the cache; with no browser yet the
            // call does nothing.
            if (Browser != null) Browser.ReloadIgnoreCache();
        }

        public void ExecuteScript(string code)
        {
            if (Browser != null) Browser.GetMainFrame().ExecuteJavaScript(code, Browser.GetMainFrame().Url, 0);
        }

        /// <summary>Reads the current page's cookies into Cookies; completed runs once all are read.</summary>
        public bool ReadCookies(EventHandler completed)
        {
            // Cookies is emptied even when the method then returns false, so a failed call leaves
            // an empty list.
            Cookies.Clear();
            var visitor = new CefWebCookieVisitor(this);
            visitor.ReadCookiesCompleted = completed;
            // False when there is no browser yet or the cookie manager could not start the visit;
            // true only means the visit was started.
            return Browser != null && CefCookieManager.GetGlobal(null).VisitUrlCookies(Browser.GetMainFrame().Url, true, visitor);
        }

        /// <summary>
        /// Invoke blocks the calling thread until the action has run on the control's thread; on
        /// that thread the action runs directly. The download fallback and the cookie visitor rely
        /// on this to show dialogs and read window handles from worker threads.
        /// </summary>
        public void InvokeIfRequired(Action action)
        {
            if (InvokeRequired) Invoke(action);
            else action();
        }

        /// <summary>A key pressed in the page reaches the host as this control's KeyDown.</summary>
        public void OnKeyboardEvent(KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Skipped in the designer, and skipped when the handle is recreated after the browser
            // exists, so one control never creates a second browser.
            if (DesignMode || Browser != null) return;
            if (!_schemeRegistered)
            {
                // ChromeRequestResourceHandler serves chrome:// addresses from the entry assembly.
                _schemeRegistered = CefRuntime.RegisterSchemeHandlerFactory("chrome", null, new CefWebSchemeHandlerFactory());
            }
            var windowInfo = CefWindowInfo.Create();
            // The browser window is placed as a child covering this control at the size it has at
            // this moment.
            windowInfo.SetAsChild(Handle, new CefRectangle(0, 0, Width, Height));
            // CreateBrowserSync blocks until the browser is created and returns it, loading
            // _startUrl first; the client wraps this control and its config.
            Browser = CefBrowserHost.CreateBrowserSync(windowInfo, new Controls.CefWebClient(this, _config), new CefBrowserSettings(), _startUrl);
            // Only on a Win32NT platform is a touch handler created and hooked to this control's
            // handle.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                _touchHandler = new CefWebTouchHandler(this);
                _touchHandler.HookChromeWndProc(Handle);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The touch handler is released before the browser is closed; CloseBrowser(true)
            // forces the close, so the page gets no chance to cancel it.
            if (disposing && _touchHandler != null) _touchHandler.Dispose();
            if (disposing && Browser != null) Browser.GetHost().CloseBrowser(true);
            base.Dispose(disposing);
        }

        internal sealed class DevToolsWebClient : DevToolsClient
        {
        }
    }

    public class BrowserEventArgs : EventArgs
    {
        public CefBrowser Browser { get; set; }
    }

    /// <summary>
    /// Collects the cookies of one download URL and, after the last one, sends them with the file
    /// name and URL to the top form's window as one message. Visited and FileSize let
    /// CefWebDownloadHandler fall back to a plain download when no cookie arrives.
    /// </summary>
    public class MyCefCookieVisitor : CefCookieVisitor
    {
        private CefWebBrowser _core;
        private ArrayList cookies = new ArrayList();
        private ArrayList coDatas = new ArrayList();
        public string OrgfileName { get; set; }
        public string DownUrl { get; set; }
        public long FileSize { get; set; }
        /// <summary>True once a cookie has been visited.</summary>
        public bool Visited { get { return coDatas.Count > 0; } }
        public MyCefCookieVisitor(CefWebBrowser c)
        {
            _core = c;
        }

        /// <summary>
        /// Called once per cookie; delete stays false, so no cookie is removed.
        /// </summary>
        protected override bool Visit(CefCookie cookie, int count, int total, out bool delete)
        {
            delete = false;
            Console.WriteLine("+++++++++++" + count + " - " + total + "++++++++++");
            Console.WriteLine(cookie.Domain);
            Console.WriteLine(cookie.Name);

            // Each cookie is copied into a CookieData that also carries the download's suggested
            // file name and URL, so the receiver gets them with every entry.
            CookieData cd = new CookieData();
            cd.Domain = cookie.Domain;
            cd.Path = cookie.Path;
            cd.Name = cookie.Name;
            cd.Value = cookie.Value;
            cd.OrgfileName = OrgfileName;
            cd.DownUrl = DownUrl;
            coDatas.Add(cd);

            // With total 3 this test first passes at count 2, the last cookie, so the whole batch
            // is sent once.
            if (count >= total - 1)
            {
                // Each entry's JSON is followed by the separator @#@, so two cookies give
                // {...}@#@{...}@#@, with a trailing separator.
                string json = "";
                foreach (CookieData x in coDatas)
                    json = json + CookieData.stringify(x) + "@#@";
                // cbData counts the bytes of the text in the system default code page
                // (Encoding.Default); the count has no terminating null.
                byte[] bytes = System.Text.Encoding.Default.GetBytes(json);
                int iLen = bytes.Length;

                MessageDataStruct md = new MessageDataStruct();
                md.dwData = new IntPtr(101);
                md.cbData = iLen;
                md.lpData = json;

                // Runs on the control's thread because TopParent reads the form's handle;
                // SendMessage waits until the top form's window has handled the message, so Visit
                // returns only after that.
                _core.InvokeIfRequired(() =>
                {
                    IntPtr p = _core.TopParent.Handle;
                    NativeMethods.SendMessage(p, MessageDefine.WM_DATATRANSFER, 0, ref md);
                });
            }
            // Returning true asks CEF to keep visiting the remaining cookies.
            return true;
        }
        /// <summary>
        /// The DataMember orders fix the JSON field order: Domain, Path, Name, Value, DownUrl,
        /// OrgfileName.
        /// </summary>
        [DataContract]
        public class CookieData
        {
            [DataMember(Order = 0)]
            public string Domain { get; set; }
            [DataMember(Order = 1)]
            public string Path { get; set; }
            [DataMember(Order = 2)]
            public string Name { get; set; }
            [DataMember(Order = 3)]
            public string Value { get; set; }
            [DataMember(Order = 4)]
            public string DownUrl { get; set; }
            [DataMember(Order = 5)]
            public string OrgfileName { get; set; }
            /// <summary>
            /// Decodes jsonString as UTF-8 and deserializes it into T with the data-contract JSON
            /// serializer.
            /// </summary>
            public static T parse<T>(string jsonString)
            {
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
                {
                    return (T)(new DataContractJsonSerializer(typeof(T))).ReadObject(ms);
                }
            }
            /// <summary>
            /// Serializes with the object's runtime type and reads the written bytes back as UTF-8.
            /// </summary>
            public static string stringify(object jsonObject)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    (new DataContractJsonSerializer(jsonObject.GetType())).WriteObject(ms, jsonObject);
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
        }
    }
    /// <summary>
    /// Does not let CEF save the file. When the URL's cookies are found, the visitor only sends
    /// them to the top form's window and this handler starts no download itself. Otherwise it shows
    /// its own save dialog and fetches the file with HttpDownload through DownProcess.
    /// </summary>
    internal class CefWebDownloadHandler : CefDownloadHandler
    {
        private const int WM_CLOSE = 0x10;

        private CefWebBrowser _core;

        public CefWebDownloadHandler(CefWebBrowser browser)
        {
            _core = browser;
        }

        protected override void OnBeforeDownload(CefBrowser browser, CefDownloadItem downloadItem, string suggestedName, CefBeforeDownloadCallback callback)
        {
            // The visitor carries the file name, URL and size so it can send them with the cookies
            // or hand them to the fallback download.
            MyCefCookieVisitor mcv = new MyCefCookieVisitor(_core);
            mcv.OrgfileName = suggestedName;
            mcv.DownUrl = downloadItem.Url;
            mcv.FileSize = downloadItem.TotalBytes;

            // Cookies are read for the download's own URL, including HTTP-only ones (the true
            // argument).
            bool b = CefCookieManager.GetGlobal(null).VisitUrlCookies(downloadItem.Url, true, mcv);

            if (!b)
            {
                // When the visit cannot start, the save dialog and download run at once on the
                // calling thread, without cookies.
                _downfile(suggestedName, downloadItem.Url, downloadItem.TotalBytes, null);
            }
            else
            {
                // With no cookie for the URL Visit never runs and nothing is sent, so once the
                // visit has had a second the file is fetched here without cookies.
                System.Threading.Tasks.Task.Delay(1000).ContinueWith(t =>
                {
                    // Runs on a thread-pool thread, so the dialog is moved to the control's
                    // thread; if Visit ran even once, the visitor has taken over and nothing
                    // happens here.
                    if (!mcv.Visited) _core.InvokeIfRequired(() => _downfile(mcv.OrgfileName, mcv.DownUrl, mcv.FileSize, null));
                });
            }
            // The browser's own window is closed when its main frame has no URL or the download
            // URL differs from its original URL; PostMessage only queues the close and returns, so
            // this handler finishes first.
            if (browser.GetMainFrame().Url == null || downloadItem.OriginalUrl != downloadItem.Url)
            {
                IntPtr helperHandle = browser.GetHost().GetWindowHandle();
                NativeMethods.PostMessage(helperHandle,
                    WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }
        /// <summary>
        /// Public entry to the same save-dialog-and-download path, for a caller that already has
        /// the cookies.
        /// </summary>
        public void DownFile(string orgFileName, string url, long size, ArrayList cookies)
        {
            _downfile(orgFileName, url, size, cookies);
        }
        /// <summary>
        /// Returns without downloading when the save dialog is dismissed; cookies, when given, must
        /// be System.Net.Cookie objects, since HttpDownload casts each one.
        /// </summary>
        protected void _downfile(string orgFileName, string url, long size, ArrayList cookies)
        {

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "所有文件(*.*)|*.*";
            saveFileDialog1.FileName = orgFileName;
            DialogResult retval = saveFileDialog1.ShowDialog();
            if (retval != DialogResult.OK)
            {
                return;
            }
            string destfile = saveFileDialog1.FileName;

            DownProcess down = new DownProcess();
            down.OrgFileName = orgFileName;
            down.DownUrl = url;
            down.DestFile = destfile;
            if (cookies != null)
                down.setCookies(cookies);

            // Show must come before Downfile, since the form's Load handler creates the
            // HttpDownload that Downfile uses; Downfile returns as soon as the download thread
            // starts.
            down.Show();
            down.Downfile();
        }
        /// <summary>
        /// Returns what follows the last '/', else what follows the last '\', else the whole path;
        /// '/' is tried first, so a/b\c.txt gives b\c.txt.
        /// </summary>
        private String getFileName(String filepath)
        {
            int id1 = filepath.LastIndexOf("/");
            if (id1 != -1)
                return filepath.Substring(id1 + 1);
            int id2 = filepath.LastIndexOf("\\");
            if (id2 != -1)
                return filepath.Substring(id2 + 1);
            return filepath;
        }
        /// <summary>
        /// Joins the trimmed, non-empty parts with one separator between them, keeping a separator
        /// the first part starts with. With separator "/", the parts "a/", "/b" and " c " build
        /// "a/", then "a/b", then "a/b/c".
        /// </summary>
        private string CombinePath(string[] pars, string seperater)
        {
            string p = "";
            foreach (string c in pars)
            {
                string t = Trim(c);
                if (!String.IsNullOrEmpty(t))
                {
                    if (p.EndsWith(seperater))
                    {
                        if (t.StartsWith(seperater))
                            p += t.Substring(seperater.Length);
                        else
                            p += t;
                    }
                    else if (t.StartsWith(seperater))
                        p += t;
                    else
                        p += (String.IsNullOrEmpty(p) ? t : (seperater + t));
                }
            }
            return p;
        }
        /// <summary>
        /// Null and empty both become "", so callers need not test for null.
        /// </summary>
        private string Trim(string s)
        {
            if (String.IsNullOrEmpty(s))
                return "";
            return s.Trim();
        }

        /// <summary>
        /// Nothing to report here, since OnBeforeDownload never calls callback.Continue and the
        /// file is fetched by HttpDownload.
        /// </summary>
        protected override void OnDownloadUpdated(CefBrowser browser, CefDownloadItem downloadItem, CefDownloadItemCallback callback)
        {
        }
    }
    /// <summary>
    /// Lets CEF save the file to a path picked in a save dialog and mirrors CEF's progress into a
    /// DownProcess window; args and _down hold only the latest download.
    /// </summary>
    public class CefWebDownloadHandler2 : CefDownloadHandler
    {
        /// <summary>
        /// One args object is reused and changed for every progress update of the current download.
        /// </summary>
        private DownloadEventArgs args;
        private DownProcess _down;
        private CefWebBrowser _core;
        /// <summary>
        /// Guarded by a lock on this handler object in the Downloading property.
        /// </summary>
        private bool _downloading;

        public bool Downloading
        {
            get { lock (this) return _downloading; }
            set { lock (this) _downloading = value; }
        }

        public CefWebDownloadHandler2(CefWebBrowser b)
        {
            this._core = b;
        }

        protected override void OnBeforeDownload(CefBrowser browser, CefDownloadItem downloadItem, string suggestedName, CefBeforeDownloadCallback callback)
        {
            // State from any earlier download is cleared first, so if the dialog is dismissed,
            // OnDownloadUpdated finds args null and ignores the updates.
            this.Downloading = false;
            _down = null;
            args = null;
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "所有文件(*.*)|*.*";
            saveFileDialog1.FileName = suggestedName;
            DialogResult retval = saveFileDialog1.ShowDialog();
            if (retval != DialogResult.OK)
            {
                return;
            }
            string destfile = saveFileDialog1.FileName;

            _down = new DownProcess();
            _down.OrgFileName = suggestedName;
            _down.DownUrl = downloadItem.Url;
            _down.DestFile = destfile;

            _down.Show();
            args = new DownloadEventArgs();
            args.Code = 0;

            this.Downloading = true;

            // false keeps CEF from showing its own save dialog, since the path is already chosen;
            // the callback is disposed right after.
            using (callback)
            {
                callback.Continue(destfile, false);
            }
        }

        protected override void OnDownloadUpdated(CefBrowser browser, CefDownloadItem downloadItem, CefDownloadItemCallback callback)
        {
            // Ignores updates for downloads whose save dialog was dismissed.
            if (args == null || _down == null)
                return;

            // When Downloading has been cleared, the window is sent Code -1, which shows the
            // message and closes it, and CEF is asked to cancel; errors from the cancel are
            // swallowed.
            if (!this.Downloading)
            {
                //取消下载

                args.Code = -1;
                args.Message = "用户取消";
                _down._down_OnDownloadEvent(args);

                try { using (callback) callback.Cancel(); }
                catch { }
            }

            else
                if (downloadItem.IsComplete)
                {
                    try
                    {
                        // Completed is not set here, so DownProcess only moves its bar to full on
                        // this event.
                        args.TotalBytesToReceive = downloadItem.TotalBytes;
                        args.BytesReceived = downloadItem.ReceivedBytes;
                        args.ProgressPercentage = 100;
                        // _down_OnDownloadEvent also switches to the window's thread itself, so
                        // this check only saves a second Invoke.
                        if (_down.InvokeRequired)
                            _down.Invoke(new Action(() => _down._down_OnDownloadEvent(args)));
                        else
                            _down._down_OnDownloadEvent(args);
                        Console.WriteLine("##### 1" + args.ProgressPercentage);
                    }
                    catch { }
                }
                else if (downloadItem.PercentComplete > 0)
                {
                    try
                    {

                        // Reached only when PercentComplete is above 0; CEF's byte counts and
                        // percentage are passed to the window as they stand.
                        args.TotalBytesToReceive = downloadItem.TotalBytes;
                        args.BytesReceived = downloadItem.ReceivedBytes;
                        args.ProgressPercentage = downloadItem.PercentComplete;
                        if (_down.InvokeRequired)
                            _down.Invoke(new Action(() => _down._down_OnDownloadEvent(args)));
                        else
                            _down._down_OnDownloadEvent(args);
                        Console.WriteLine("##### 2" + args.Code);
                    }
                    catch { }
                }

        }
        /// <summary>
        /// Same joining rules as CefWebDownloadHandler.CombinePath.
        /// </summary>
        private string CombinePath(string[] pars, string seperater)
        {
            string p = "";
            foreach (string c in pars)
            {
                string t = Trim(c);
                if (!String.IsNullOrEmpty(t))
                {
                    if (p.EndsWith(seperater))
                    {
                        if (t.StartsWith(seperater))
                            p += t.Substring(seperater.Length);
                        else
                            p += t;
                    }
                    else if (t.StartsWith(seperater))
                        p += t;
                    else
                        p += (String.IsNullOrEmpty(p) ? t : (seperater + t));
                }
            }
            return p;
        }
        private string Trim(string s)
        {
            if (String.IsNullOrEmpty(s))
                return "";
            return s.Trim();
        }
    }
}

/*
 * Downloads files from a LoopbackServer in three ways: directly through HttpDownload, through the
 * WinForms browser's progress window and save dialog, and through download handlers attached to a
 * browser host. Each test checks the saved bytes or the file name passed on. The HttpDownload test
 * also checks what is reported when the server answers 404 or the user cancels.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;
using Xunit;

namespace Tests
{
    public class DownloadTests
    {
        /// <summary>
        /// Starts one download and blocks up to 30 seconds for the event flagged Completed, then
        /// returns that event; success, failure and cancellation each end with such an event.
        /// </summary>
        static DownloadEventArgs Download(string url, string dest, bool cancel = false)
        {
            var download = new HttpDownload();
            var done = new ManualResetEvent(false);
            DownloadEventArgs last = null;
            download.OnDownloadEvent += args =>
            {
                // With cancel set, the first progress event already cancels, so the returned event
                // is the cancelled completion.
                if (cancel) download.CancelDownload();
                if (args.Completed) { last = args; done.Set(); }
            };
            download.DownloadFile(url, dest);
            Assert.True(done.WaitOne(30000));
            return last;
        }

        [Fact]
        public void HttpDownloadCompletesFailsAndCancels()
        {
            // A new folder with a random name, so the final listing sees only this test's files.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            using (var server = new LoopbackServer())
            {
                var done = Download(server.Url + "file", Path.Combine(dir, "a.bin"));
                // Code 0 with 100 percent marks a finished download.
                Assert.Equal((0, 100), (done.Code, done.ProgressPercentage));
                Assert.Equal(LoopbackServer.File, File.ReadAllBytes(Path.Combine(dir, "a.bin")));

                var missing = Download(server.Url + "missing", Path.Combine(dir, "b.bin"));
                // A 404 still ends in a completed event, with code -1 and the status in the
                // message.
                Assert.Equal(-1, missing.Code);
                Assert.Contains("404", missing.Message);

                // /slow would take 1000 × 50 ms, 50 seconds, so the cancel comes long before the
                // end.
                var cancelled = Download(server.Url + "slow", Path.Combine(dir, "c.bin"), cancel: true);
                Assert.Equal((-1, "用户取消"), (cancelled.Code, cancelled.Message));
                // Only a.bin remains: neither the 404 nor the cancelled download leaves a file
                // behind.
                Assert.Equal(new[] { "a.bin" }, Directory.GetFiles(dir).Select(Path.GetFileName).ToArray());
            }
        }

        [Fact]
        public void DownloadWithoutCookiesIsFetchedInItsProgressWindow()
        {
            var browser = WindowsFormsTests.Create("http://site/");
            // The save dialog suggests data.bin in the working folder, so the file is expected
            // there.
            var target = Path.GetFullPath("data.bin");
            File.Delete(target);
            // The progress window is updated from the download's own thread.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                using (var server = new LoopbackServer())
                {
                    var titles = new System.Collections.Generic.List<string>();
                    Dialogs.Answer(DialogResult.OK, () =>
                    {
                        browser.Browser.GetHost().StartDownload(server.Url + "file");
                        // Pumps messages for at most 1000 × 20 ms, 20 seconds, and stops once the
                        // fill callback has recorded a modal form with an empty title.
                        for (int i = 0; i < 1000 && !titles.Contains(""); i++)
                        {
                            Application.DoEvents();
                            Thread.Sleep(20);
                        }
                    }, f =>
                    {
                        // The save dialog keeps the suggested name in the working folder.
                        titles.Add(f.Text);
                        // Presses every button labelled Save on each modal form as it is seen.
                        foreach (var save in f.Controls.OfType<Button>().Where(b => b.Text == "Save")) save.PerformClick();
                    });
                    Assert.Equal(LoopbackServer.File, File.ReadAllBytes(target));
                }
            }
            finally
            {
                // The cross-thread check is a static switch, so the finally block turns it off
                // again even if the test fails.
                Control.CheckForIllegalCrossThreadCalls = false;
                File.Delete(target);
            }
        }

        sealed class DownloadClient : CefClient
        {
            readonly CefDownloadHandler _handler;
            public DownloadClient(CefDownloadHandler handler) { _handler = handler; }
            protected override CefDownloadHandler GetDownloadHandler() { return _handler; }
        }

        [Fact]
        public void WpfDownloadHandlerHandsEveryDownloadToItsSubscriber()
        {
            var handler = new Xilium.CefGlue.WPF.WebDownloadHandler();
            string name = null;
            // Keeps only the file name from each event; the next download overwrites it.
            handler.BeforceDownloadInPC += (url, file, size) => name = file;
            var host = CefBrowserHost.CreateBrowserSync(CefWindowInfo.Create(), new DownloadClient(handler), new CefBrowserSettings(), "http://site/").GetHost();
            using (var server = new LoopbackServer())
            {
                host.StartDownload(server.Url + "file");
                // /file sends a Content-Disposition file name, and that name is the one passed on.
                Assert.Equal("data.bin", name);
                // No file name in the response's headers: the suggested one.
                host.StartDownload(server.Url + "slow");
                Assert.Equal("slow", name);
            }
        }

        [Fact]
        public void HandedInDownloadHandlerSavesIntoTheWorkingFolder()
        {
            var browser = WindowsFormsTests.Create("http://site/");
            // The handler takes the browser and replaces the control's own download handling.
            browser.DownloadHandler = new WebDownloadHandler(browser);
            using (var server = new LoopbackServer())
            {
                CefDownloadItem item = null;
                // Answer confirms the dialog the download opens, and the item returned by
                // StartDownload is then checked.
                Dialogs.Answer(DialogResult.OK, () => item = browser.Browser.GetHost().StartDownload(server.Url + "file"));

                Assert.True(item.IsComplete);
                Assert.Equal(Path.GetFullPath("data.bin"), item.FullPath);
                Assert.Equal(LoopbackServer.File, File.ReadAllBytes(item.FullPath));
                // data.bin in the working folder is also the progress-window test's target, so it
                // is removed here.
                File.Delete(item.FullPath);
            }
        }
    }
}

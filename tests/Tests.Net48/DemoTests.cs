/*
 * Drives the demo application end to end. It starts a screen from command-line arguments in a
 * separate process, stores and pages call records with their recordings, and exercises the paging
 * control. It also covers reading and saving settings, token reads, helper routines, barcode and
 * print calls, and the browser's context menu. Tests that need the data service wrap their calls
 * in a DemoService, while others depend on its absence or on files they delete first. AppUtil and
 * the global cookie store are static, so tests that change LocalOrWeb or cookies set them
 * explicitly or set them back.
 */
using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xilium.CefGlue;
using Xilium.CefGlue.Common;
using Xilium.CefGlue.Demo;
using Xilium.CefGlue.Demo.CC301;
using Xilium.CefGlue.Demo.Prints;
using Xunit;

namespace Tests
{
    public class DemoTests
    {
        /// <summary>
        /// Call records file under the startup folder; deleting it gives the call list an empty
        /// start.
        /// </summary>
        static readonly string Calls = FrmHelper.CurrAppStartupPath + "CC301/calls.xml";
        /// <summary>
        /// The current day's log, named by that day's year, month and day digits followed by .log
        /// under the log folder.
        /// </summary>
        static string TodaysLog => FrmHelper.CurrLogPath + DateTime.Now.ToString("yyyyMMdd") + ".log";

        [Fact]
        public void ProgramStartsAScreenFromItsArguments()
        {
            // StyleList, opened with its arguments, asks the data service that the demo's own settings name for the bill type's styles.
            var settings = ConfigurationManager.OpenExeConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Xilium.CefGlue.Demo.exe")).AppSettings.Settings;
            var service = new HttpListener();
            // GetLeftPart(Authority) drops the path from print.url, so the listener takes every
            // request on that scheme, host and port, including the demo's first data-service call.
            service.Prefixes.Add(new Uri(settings["print.url"].Value).GetLeftPart(UriPartial.Authority) + "/");
            service.Start();
            using (var demo = Process.Start(new ProcessStartInfo("mono", "Xilium.CefGlue.Demo.exe StyleList flagid=sale orderid=2 isencrypt=0") { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory }))
            {
                var call = service.GetContextAsync();
                // Waits up to 15 seconds for the demo's request; on timeout the body stays empty
                // and the Contains checks fail instead of the test hanging.
                var body = call.Wait(15000) ? new StreamReader(call.Result.Request.InputStream).ReadToEnd() : "";
                // The demo process and the listener are stopped before the assertions, so a
                // failing assertion leaves neither running.
                demo.Kill();
                service.Close();
                Assert.Contains("PrintAction.GetPrintStyleList", body);
                Assert.Contains("sale", body);
            }
        }

        [Fact]
        public void CallsAreLoggedWithTheCustomerAndListedByPage()
        {
            File.Delete(Calls);
            AppUtil.BarCodeSoaUrl = ConfigurationManager.AppSettings["print_soa.url"];
            using (new DemoService())
            {
                // Thirty-two calls: the last one comes from the number the service knows, and the
                // others from "139" followed by the index; even indices pass true as the third
                // argument.
                for (int i = 0; i < 32; i++) CCBll.AddCall(i == 31 ? "13800000001" : "139" + i, "rec" + i + ".wav", i % 2 == 0);
            }
            // GetCallCount is read after the service is disposed, so the count, like the customer
            // names below, comes from what AddCall stored.
            Assert.Equal(32, CCBll.GetCallCount());
            // GetCalls(size, page) lists the newest first: page 1 holds calls 31 down to 2, page 2
            // holds calls 1 and 0, page 0 acts as page 1, and page 3 is empty but still has its
            // five columns.
            var newest = CCBll.GetCalls(30, 1);
            Assert.Equal(30, newest.Rows.Count);
            // Row 0 is call 31, from the known number, so its stored name is that customer's; row
            // 1 is call 30, an unknown number marked true, which shows as 已接听.
            Assert.Equal(("东城汽配", "13800000001", "rec31.wav"), ((string)newest.Rows[0]["NAME"], (string)newest.Rows[0]["PHONE"], (string)newest.Rows[0]["SOUNDID"]));
            Assert.Equal(("Unknown", "已接听"), ((string)newest.Rows[1]["NAME"], (string)newest.Rows[1]["STATE"]));
            Assert.Equal(2, CCBll.GetCalls(30, 2).Rows.Count);
            Assert.Equal(30, CCBll.GetCalls(30, 0).Rows.Count);
            var past = CCBll.GetCalls(30, 3);
            Assert.Equal((0, 5), (past.Rows.Count, past.Columns.Count));

            var list = new SoundList();
            list.Show();
            var grid = (DataGridView)list.Controls.Find("Dgvlist", true)[0];
            var pager = (WinFormPager)list.Controls.Find("Pager1", true)[0];
            // Showing SoundList loads page 1 into the grid, and the pager works out 32 calls at 30
            // per page as 2 pages.
            Assert.Equal((30, 2), (grid.Rows.Count, pager.PageCount));
            pager.RefreshData(2);
            Assert.Equal(2, grid.Rows.Count);
            // Page 2 holds calls 1 and 0 in that order, so row index 1 is rec0.wav.
            Assert.Equal("rec0.wav", grid["soundid", 1].Value);

            // A one-second silent recording for the first row: play starts it, stop ends it.
            var wav = new MemoryStream();
            var w = new BinaryWriter(wav);
            // PCM WAV header: the RIFF size is 36 plus the data length, then a 16-byte fmt chunk
            // with format 1, one channel, 8000 samples per second, 16000 bytes per second, block
            // align 2 and 16 bits per sample.
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + 16000); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            // 16000 zero bytes are 8000 two-byte samples, which is one second at 8000 Hz.
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(16000); w.Write(new byte[16000]);
            // Row 0 of page 2 is call 1, so the file is written under that row's relative
            // recording name in the working folder.
            File.WriteAllBytes("rec1.wav", wav.ToArray());
            // The click handler and the static player field are private, so reflection reaches
            // them; the field is read again after each click.
            var click = typeof(SoundList).GetMethod("Dgvlist_CellContentClick", BindingFlags.NonPublic | BindingFlags.Instance);
            var player = typeof(CCHelper).GetField("_player", BindingFlags.NonPublic | BindingFlags.Static);
            // Clicking the play column of row 0 leaves a SoundPlayer on that row's file in the
            // shared field; clicking stop sets the field back to null.
            click.Invoke(list, new object[] { grid, new DataGridViewCellEventArgs(grid.Columns["play"].Index, 0) });
            Assert.Equal("rec1.wav", ((System.Media.SoundPlayer)player.GetValue(null)).SoundLocation);
            click.Invoke(list, new object[] { grid, new DataGridViewCellEventArgs(grid.Columns["stop"].Index, 0) });
            Assert.Null(player.GetValue(null));
            list.Close();
        }

        [Fact]
        public void PagerCountsPagesAndKeepsThePageInBounds()
        {
            var pager = new WinFormPager(25, 10) { CurrentPage = 7 };
            pager.InitPageInfo();
            // 25 rows at 10 per page make 3 pages, and the current page of 7 is pulled back to the
            // last page, 3.
            Assert.Equal((3, 3), (pager.PageCount, pager.CurrentPage));

            // 30 rows with a page size of 0 keep the page size at 10, which gives 3 pages.
            pager.InitPageInfo(30, 0);
            Assert.Equal((10, 3), (pager.PageSize, pager.PageCount));

            pager.InitPageInfo(0);
            // Zero rows give zero pages, while the current page is held at 1.
            Assert.Equal((0, 1), (pager.PageCount, pager.CurrentPage));
        }

        [Fact]
        public void AddCallWithoutAServiceLogsTheFailure()
        {
            File.Delete(Calls);
            // Removing the calls file and today's log gives a start with no calls and no log file,
            // which the next two checks confirm.
            File.Delete(TodaysLog);
            Assert.Equal(0, CCBll.GetCallCount());
            Assert.False(File.Exists(TodaysLog));
            AppUtil.BarCodeSoaUrl = ConfigurationManager.AppSettings["print_soa.url"];
            // No DemoService is running here, so the customer lookup has no answer; the call is
            // still stored, under the name Unknown, and GetCustomerInfo returns null.
            CCBll.AddCall("13800000001", "rec.wav");
            Assert.Equal("Unknown", (string)CCBll.GetCalls(10).Rows[0]["NAME"]);
            Assert.Null(CCBll.GetCustomerInfo("13800000001"));
        }

        [Fact]
        public void SettingsAreReadAndSaved()
        {
            // These values come from the tests' configuration file as read by AppUtil.
            Assert.Equal("http://home.example/login", AppUtil.DomainName);
            Assert.Equal("http://127.0.0.1:9/first", AppUtil.FirstUrl);
            Assert.Equal(ConfigurationManager.AppSettings["print.url"], AppUtil.PrintSoaUrl);

            AppUtil.StandbyUrl = "http://127.0.0.1:9/standby";
            // A fresh OpenExeConfiguration reads the file itself, so the check shows that the
            // setter saved Standby.Url to disk and did not just keep the value in memory.
            var saved = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["Standby.Url"].Value;
            Assert.Equal("http://127.0.0.1:9/standby", saved);

            // Saving ThirdbyUrl throws, and the day's log then holds both the key ThirdbyUrl.Url
            // and AppUtil.SaveConfig.
            Assert.ThrowsAny<Exception>(() => AppUtil.ThirdbyUrl = "http://127.0.0.1:9/third");
            var log = File.ReadAllText(TodaysLog);
            Assert.Contains("key:ThirdbyUrl.Url", log);
            Assert.Contains("AppUtil.SaveConfig", log);
        }

        sealed class CookieEraser : CefCookieVisitor
        {
            /// <summary>
            /// Marks each visited cookie for deletion and keeps visiting, so a single pass empties
            /// the store.
            /// </summary>
            protected override bool Visit(CefCookie cookie, int count, int total, out bool delete) { delete = true; return true; }
        }

        [Fact]
        public void TokenComesFromTheBrowsersCookiesOrTheLocalLogin()
        {
            // At 0 the token is read from the browser's cookies, and at 1 it is LocalToken.
            AppUtil.LocalOrWeb = 0;
            // With no cookie at all, the token is empty and the read ends.
            CefCookieManager.GetGlobal(null).VisitAllCookies(new CookieEraser());
            // The read runs on a task with a ten-second limit, so a cookie read that never
            // completes fails the test instead of blocking it.
            var empty = System.Threading.Tasks.Task.Run(() => AppUtil.Token);
            Assert.True(empty.Wait(10000));
            Assert.Equal("", empty.Result);
            // The cookie named TT on this address supplies the token.
            CefCookieManager.GetGlobal(null).SetCookie("http://erp.example/", new CefCookie { Name = "TT", Value = "cookie-token" });
            Assert.Equal("cookie-token", AppUtil.Token);

            AppUtil.LocalOrWeb = 1;
            AppUtil.LocalToken = "local-token";
            Assert.Equal("local-token", AppUtil.Token);
            // LocalOrWeb is static, so it is set back to 0 for the tests that read tokens from
            // cookies.
            AppUtil.LocalOrWeb = 0;
        }

        [Fact]
        public void HelperFindsPathsFormsAndHosts()
        {
            Assert.EndsWith("/Logs/", FrmHelper.CurrLogPath);
            var form = new Form { Name = "SoundList" };
            form.Show();
            // The name matches even though the case differs.
            Assert.True(FrmHelper.CheckFormIsOpen("soundlist"));
            Assert.False(FrmHelper.CheckFormIsOpen("StyleList"));
            form.Close();
            Assert.Equal(System.Net.NetworkInformation.IPStatus.Success, FrmHelper.Ping("127.0.0.1").Status);
            // OpenPrinterProcess opens a modal dialog; Answer closes it with OK and returns its
            // title, and a non-null title shows that a dialog appeared.
            Assert.NotNull(Dialogs.Answer(DialogResult.OK, () => FrmHelper.OpenPrinterProcess(new[] { "a" })));
        }

        [Fact]
        public void BarCodeAndPrintCallsAreAnsweredByTheService()
        {
            AppUtil.BarCodeSoaUrl = ConfigurationManager.AppSettings["print_soa.url"];
            using (new DemoService())
            {
                var bll = new BLLBarCode();
                // The second argument is a row filter, so only code P002 comes back.
                Assert.Equal(new[] { "P002" }, bll.GetBarCodeMasterInFo("1", "code = 'P002'").Rows.Cast<DataRow>().Select(r => (string)r["code"]).ToArray());
                Assert.Equal(1, bll.CheckUser("admin", "admin123").Rows.Count);
                Assert.Equal(0, bll.CheckUser("admin", "wrong").Rows.Count);
                // Matches the prefix P00 on the CODE column and returns both codes in order.
                Assert.Equal(new object[] { "P001", "P002" }, BLLBarCode.BindTextList("CODE", "P00").ToArray());
                Assert.Equal(2, bll.GetReportStyle("sale").Rows.Count);
                // Only the first eight characters are compared, the yyyyMMdd digits of the current
                // UTC date, so the time part plays no role.
                Assert.Equal(DateTime.UtcNow.ToString("yyyyMMdd"), BLLPrint.GetServerDate().Substring(0, 8));
                var info = new BLLPrint().GetPrintInfo("sale", "2", "2", "");
                // The result's main_data item is a DataSet, and the first row of its first table
                // carries the bill's customer.
                Assert.Equal("西城修理厂", ((DataSet)info.GetResultItemValue("main_data")).Tables[0].Rows[0]["customer"]);
            }
        }

        [Fact]
        public void BrowserMenuDropsViewSourceAndPrintAndAddsHelp()
        {
            var form = new Form();
            var browser = new Xilium.CefGlue.Demo.Browser.WebBrowser { StartUrl = "http://home.example/" };
            form.Controls.Add(browser);
            // Reading Handle forces the control's window to be created before browser.Browser is
            // used.
            var handle = browser.Handle;

            var menu = browser.Browser.GetHost().ShowContextMenu(new CefContextMenuParams());

            var labels = Enumerable.Range(0, menu.Count).Select(menu.GetLabelAt).ToArray();
            // The demo's menu leaves out the view-source and print entries and puts its own help
            // entry last.
            Assert.DoesNotContain("查看源代码", labels);
            Assert.DoesNotContain("打印...", labels);
            Assert.Equal("使用帮助", labels.Last());
            // Reload, a built-in command, is still handled by the menu's command runner.
            Assert.True(browser.Browser.GetHost().RunContextMenuCommand(new CefContextMenuParams(), (int)CefMenuId.Reload));
        }
    }
}

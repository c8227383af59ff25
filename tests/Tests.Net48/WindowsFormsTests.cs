/*
 * Tests the WinForms CefWebBrowser control: creating its browser and navigating, building and
 * running its context menu, passing keys on and opening developer tools with F12, and answering
 * script dialogs. It also covers exposing .NET objects to page scripts, serving resources from the
 * entry assembly or from streams, and reading cookies. Recorder and Counter are the objects that
 * scripts call. EntryPage runs as the entry assembly of a separate application domain, so that
 * resource lookup sees the test assembly as the entry assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;
using Xunit;

namespace Tests
{
    public class Recorder
    {
        public string Calls = "";
        /// <summary>
        /// Appends text and count with no separator, so a single call reads abc:3.
        /// </summary>
        public void Record(string text, int count) { Calls += text + ":" + count; }
    }

    public class Counter
    {
        public int Reads;
        /// <summary>
        /// Every read of Count increments Reads, so a script that only reads the property is still
        /// counted.
        /// </summary>
        public int Count { get { return ++Reads; } }
        public string Name { get; set; }
        public void Add(int n) { Reads += n; }
    }

    /// <summary>Run as the entry assembly in its own domain: serves a chrome:// address through the control's scheme handler into a file.</summary>
    public static class EntryPage
    {
        public static void Main(string[] args)
        {
            var browser = new CefWebBrowser();
            // Reading Handle creates the control's window before its browser is used on the next
            // line.
            var handle = browser.Handle;
            var response = CefRuntime.ServeRequest(browser.Browser, new CefRequest { Url = args[0] });
            // Writes the status, a space and the UTF-8 body, so a 404 with an empty body gives
            // "404 ".
            File.WriteAllText(args[1], response.Status + " " + Encoding.UTF8.GetString(response.Body));
        }
    }

    public class WindowsFormsTests
    {
        internal static CefWebBrowser Create(string url, CefClientConfig config = null)
        {
            var form = new Form();
            var browser = new CefWebBrowser(config ?? new CefClientConfig()) { StartUrl = url };
            form.Controls.Add(browser);
            // Adding the control to a form and reading Handle makes its browser ready before
            // callers use browser.Browser.
            var handle = browser.Handle;
            return browser;
        }

        static string[] Labels(CefMenuModel model)
        {
            return Enumerable.Range(0, model.Count).Select(model.GetLabelAt).ToArray();
        }

        static int IdOf(CefMenuModel model, string label)
        {
            // A label that is not in the menu gives index -1, which is passed on unchanged.
            return model.GetCommandIdAt(Array.IndexOf(Labels(model), label));
        }

        [Fact]
        public void ControlCreatesItsBrowserAndNavigates()
        {
            var browser = Create("http://site/one");
            Assert.Equal("http://site/one", browser.Browser.GetMainFrame().Url);
            // The control sits directly on the form, so its parent and its top parent are the same
            // form.
            Assert.Same(browser.Parent, browser.TopParent);

            browser.StartUrl = "http://site/two";
            // Setting StartUrl again navigates the same browser, so there is now history to go
            // back to.
            Assert.True(browser.Browser.CanGoBack);
            Assert.Equal("http://site/two", browser.StartUrl);

            var ran = false;
            // On the thread that created the control, the action runs at once.
            browser.InvokeIfRequired(() => ran = true);
            Assert.True(ran);
        }

        [Fact]
        public void ContextMenuShowsItemsByStateAndRunsThem()
        {
            var browser = Create("http://site/one");
            var clicked = 0;
            browser.ContextMenu = new ContextMenu(new[] { new MenuItem("打开", (s, e) => clicked++), new MenuItem("-") });
            var host = browser.Browser.GetHost();

            var page = host.ShowContextMenu(new CefContextMenuParams());
            // The three built-in entries come first, then a separator, then the ContextMenu items,
            // where "-" shows as an empty label.
            Assert.Equal(new[] { "返回", "前进", "刷新", "", "打开", "" }, Labels(page));
            // 返回 stays disabled until there is history; after the second navigation it is enabled,
            // and running it goes back to the first address.
            Assert.False(page.IsEnabled(IdOf(page, "返回")));
            Assert.True(host.RunContextMenuCommand(new CefContextMenuParams(), IdOf(page, "打开")));
            Assert.Equal(1, clicked);

            browser.StartUrl = "http://site/two";
            page = host.ShowContextMenu(new CefContextMenuParams());
            Assert.True(page.IsEnabled(IdOf(page, "返回")));
            host.RunContextMenuCommand(new CefContextMenuParams(), IdOf(page, "返回"));
            Assert.Equal("http://site/one", browser.StartUrl);

            var selection = new string('字', 45);
            var selected = Labels(host.ShowContextMenu(new CefContextMenuParams { SelectionText = selection, LinkUrl = "http://a/", MediaType = CefContextMenuMediaType.Image }));
            // The 45-character selection is shortened to its first 30 characters plus "..." in the
            // search entry, and the link and image add their own copy entries after it.
            Assert.Equal(new[] { "复制", "搜索\"" + selection.Substring(0, 30) + "...\"", "复制文章链接", "复制图片链接" }, selected.Skip(4).Take(4).ToArray());

            var disabled = Create("http://site/", new CefClientConfig { DiableContextMenu = true });
            // With DiableContextMenu set, the menu has no items at all.
            Assert.Equal(0, disabled.Browser.GetHost().ShowContextMenu(new CefContextMenuParams()).Count);
        }

        [Fact]
        public void KeysReachTheControlAndF12OpensDevTools()
        {
            var browser = Create("http://site/");
            Keys pressed = Keys.None;
            browser.KeyDown += (s, e) => pressed = e.KeyCode;
            // A raw key-down for F5 is handled and reaches the control's KeyDown event.
            Assert.True(browser.Browser.GetHost().SendKeyEvent(new CefKeyEvent { EventType = CefKeyEventType.RawKeyDown, WindowsKeyCode = (int)Keys.F5 }));
            Assert.Equal(Keys.F5, pressed);

            var host = CefBrowserHost.CreateBrowserSync(CefWindowInfo.Create(), new KeyClient(), new CefBrowserSettings(), "http://site/").GetHost();
            var f12 = new CefKeyEvent { EventType = CefKeyEventType.RawKeyDown, WindowsKeyCode = 0x7B };
            CefWebApp.EnableShowDevTools = false;
            // 0x7B is F12; while EnableShowDevTools is off, the key is not handled and no
            // developer tools open.
            Assert.False(host.SendKeyEvent(f12));
            Assert.False(host.HasDevTools);
            CefWebApp.EnableShowDevTools = true;
            // Even with the switch on, a KeyUp of F12 opens nothing; only the RawKeyDown below
            // does.
            host.SendKeyEvent(new CefKeyEvent { EventType = CefKeyEventType.KeyUp, WindowsKeyCode = 0x7B });
            Assert.False(host.HasDevTools);
            host.SendKeyEvent(f12);
            Assert.True(host.HasDevTools);
            // EnableShowDevTools is static, so it is turned off again for later tests.
            CefWebApp.EnableShowDevTools = false;
        }

        sealed class KeyClient : CefClient
        {
            protected override CefKeyboardHandler GetKeyboardHandler() { return new KeyboardHandler(); }
        }

        [Fact]
        public void JsDialogsAreAnswered()
        {
            var host = Create("http://site/").Browser.GetHost();
            string input;
            bool answer = false;

            // Confirm dialogs carry the title 提示; Yes answers true and No answers false.
            Assert.Equal("提示", Dialogs.Answer(DialogResult.Yes, () => answer = host.RunJSDialog(CefJSDialogType.Confirm, "Sure?", null, out input)));
            Assert.True(answer);
            Dialogs.Answer(DialogResult.No, () => answer = host.RunJSDialog(CefJSDialogType.Confirm, "Sure?", null, out input));
            Assert.False(answer);
            Assert.Equal("提示", Dialogs.Answer(DialogResult.OK, () => answer = host.RunJSDialog(CefJSDialogType.Prompt, "Name?", "x", out input)));
            Assert.False(answer);
            Assert.True(host.RunBeforeUnloadDialog("离开此页?", false));
        }

        [Fact]
        public void PageScriptsCallRegisteredObjectsAndPreview()
        {
            var recorder = new Recorder();
            var counter = new Counter();
            JsObjectHelper.RegisterJsObject("recorder", recorder);
            JsObjectHelper.RegisterJsObject("counter", counter);
            CefRuntime.Initialize(new CefWebApp());
            var browser = Create("http://site/");

            // Scripts use lower-case member names: record, add, count and name reach Record, Add,
            // Count and Name.
            browser.ExecuteScript("recorder.record('abc', 3)");
            browser.ExecuteScript("counter.add(2)");
            browser.ExecuteScript("counter.count");
            browser.ExecuteScript("counter.name = 'n1'");

            Assert.Equal("abc:3", recorder.Calls);
            // Reads is 2 from add plus 1 from reading count, which makes 3.
            Assert.Equal((3, "n1"), (counter.Reads, counter.Name));
            // The page's global object also exposes preview as a function.
            Assert.True(browser.Browser.GetMainFrame().GetV8Context().GetGlobal().GetValue("preview").IsFunction);
        }

        [Fact]
        public void ResourcesAreServedFromTheEntryAssemblyAndFromStreams()
        {
            var output = Path.GetTempFileName();
            // A new domain with the current setup runs the test assembly as its entry assembly; it
            // is unloaded before the output file is read.
            var domain = AppDomain.CreateDomain("entry", null, AppDomain.CurrentDomain.SetupInformation);
            domain.ExecuteAssembly(typeof(EntryPage).Assembly.Location, new[] { "chrome://page.html", output });
            AppDomain.Unload(domain);
            Assert.Contains("embedded page", File.ReadAllText(output));
            var missing = Path.GetTempFileName();
            domain = AppDomain.CreateDomain("entry", null, AppDomain.CurrentDomain.SetupInformation);
            domain.ExecuteAssembly(typeof(EntryPage).Assembly.Location, new[] { "chrome://missing.html", missing });
            AppDomain.Unload(domain);
            Assert.Equal("404 ", File.ReadAllText(missing));

            var handler = CefDefaultResourceHandler.FromStream(new MemoryStream(Encoding.UTF8.GetBytes("body text")), "text/plain");
            handler.Headers.Add("X-Test", "1");
            var response = handler.Serve(new CefRequest { Url = "http://site/" });
            // A handler built from a stream answers 200 with the given MIME type, any added
            // headers, and the stream's bytes as the body.
            Assert.Equal((200, "text/plain", "1", "body text"), (response.Status, response.MimeType, response.GetHeaderMap()["X-Test"], Encoding.UTF8.GetString(response.Body)));

            handler.ErrorCode = CefErrorCode.FileNotFound;
            response = handler.Serve(new CefRequest { Url = "http://site/" });
            // Once ErrorCode is set, the same handler reports that error and returns an empty
            // body.
            Assert.Equal(CefErrorCode.FileNotFound, response.Error);
            Assert.Empty(response.Body);
        }

        [Fact]
        public void CookiesOfThePageAreRead()
        {
            var browser = Create("http://cookies.site/page");
            CefCookieManager.GetGlobal(null).SetCookie("http://cookies.site/", new CefCookie { Name = "a", Value = "1" });
            CefCookieManager.GetGlobal(null).SetCookie("http://cookies.site/", new CefCookie { Name = "b", Value = "2" });
            var completed = false;

            // ReadCookies returns true and calls back when the read is done; Cookies then lists
            // the page's cookies in the order they were set.
            Assert.True(browser.ReadCookies((s, e) => completed = true));

            Assert.True(completed);
            Assert.Equal(new[] { "a=1", "b=2" }, browser.Cookies.Select(c => c.Name + "=" + c.Value).ToArray());
        }
    }
}

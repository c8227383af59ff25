using System;
using System.Windows.Forms;

namespace Xilium.CefGlue.Demo.Browser
{
    /// <summary>The demo's browser control: creates a browser as a child of its window, whose menu WebMenuHandler shapes.</summary>
    public sealed class WebBrowser : Control
    {
        public CefBrowser Browser { get; private set; }

        public string StartUrl { get; set; }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The handle can be recreated; this guard keeps a single browser per control.
            if (Browser != null) return;
            var windowInfo = CefWindowInfo.Create();
            // The browser takes the control's size at the moment the handle is created.
            windowInfo.SetAsChild(Handle, new CefRectangle(0, 0, Width, Height));
            // CreateBrowserSync returns once the browser exists, so Browser is set before this
            // method ends.
            Browser = CefBrowserHost.CreateBrowserSync(windowInfo, new WebClient(this), new CefBrowserSettings(), StartUrl);
        }

        private sealed class WebClient : CefClient
        {
            private readonly WebMenuHandler _menuHandler;

            public WebClient(WebBrowser core) { _menuHandler = new WebMenuHandler(core); }

            protected override CefContextMenuHandler GetContextMenuHandler() { return _menuHandler; }
        }
    }
}

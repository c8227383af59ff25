using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Xilium.CefGlue.WPF
{
    /// <summary>
    /// WPF 浏览器控件：无窗口浏览器把每一帧画进 WriteableBitmap
    /// </summary>
    public class WpfCefBrowser : ContentControl
    {
        /// <summary>
        /// 帧率：浏览器每秒最多绘制的帧数
        /// </summary>
        public static int CpuFps = 30;

        /// <summary>
        /// 是否正在向取流程序发送画面
        /// </summary>
        public static bool vjFlag_conn = false;

        private readonly Image _image = new Image { Stretch = Stretch.None };
        private WriteableBitmap _bitmap;
        private CefBrowser _browser;
        private string _address = "about:blank";
        private int _viewWidth;
        private int _viewHeight;

        public WpfCefBrowser()
        {
            Content = _image;
            Loaded += (sender, e) => CreateBrowser();
            SizeChanged += (sender, e) =>
            {
                _viewWidth = (int)e.NewSize.Width;
                _viewHeight = (int)e.NewSize.Height;
                if (_browser != null) _browser.GetHost().WasResized();
            };
        }

        /// <summary>
        /// 页面透明处不画背景
        /// </summary>
        public bool AllowsTransparency { get; set; }

        /// <summary>
        /// 每绘制一帧后触发，带位图和帧缓冲
        /// </summary>
        public event BitmapPaintHandle OnBitmapPaintHandle;

        public void NavigateTo(string url)
        {
            _address = url;
            if (_browser != null) _browser.GetMainFrame().LoadUrl(url);
        }

        public void ReloadIgnoreCache()
        {
            if (_browser != null) _browser.ReloadIgnoreCache();
        }

        public void ExecuteJavaScript(string code, string url, int line)
        {
            if (_browser != null) _browser.GetMainFrame().ExecuteJavaScript(code, url, line);
        }

        /// <summary>
        /// 显示宿主的右键菜单，菜单的 Tag 为所点元素的地址
        /// </summary>
        internal void ContextMenuShow(string url)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ContextMenu == null) return;
                ContextMenu.Tag = url;
                ContextMenu.PlacementTarget = this;
                ContextMenu.IsOpen = true;
            }));
        }

        private void CreateBrowser()
        {
            if (_browser != null) return;
            var source = PresentationSource.FromVisual(this) as HwndSource;
            var windowInfo = CefWindowInfo.Create();
            windowInfo.SetAsWindowless(source == null ? IntPtr.Zero : source.Handle, AllowsTransparency);
            _browser = CefBrowserHost.CreateBrowserSync(windowInfo, new WpfCefClient(this), new CefBrowserSettings { WindowlessFrameRate = CpuFps }, _address);
        }

        private void Paint(IntPtr buffer, int width, int height)
        {
            // The buffer lives only for the paint call, so the frame is copied on the UI thread before returning.
            Dispatcher.Invoke(new Action(() =>
            {
                if (_bitmap == null || _bitmap.PixelWidth != width || _bitmap.PixelHeight != height)
                {
                    _bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
                    _image.Source = _bitmap;
                }
                _bitmap.WritePixels(new Int32Rect(0, 0, width, height), buffer, width * height * 4, width * 4);
                var handler = OnBitmapPaintHandle;
                if (handler != null) handler(this, new OnPainterEventsArgs { bitmap = _bitmap, buffer = buffer });
            }));
        }

        private sealed class WpfCefClient : CefClient
        {
            private readonly WpfCefContextMenuHandler _menuHandler;
            private readonly WebDownloadHandler _downloadHandler = new WebDownloadHandler();
            private readonly WpfCefRenderHandler _renderHandler;

            public WpfCefClient(WpfCefBrowser owner)
            {
                _menuHandler = new WpfCefContextMenuHandler(owner);
                _renderHandler = new WpfCefRenderHandler(owner);
            }

            protected override CefContextMenuHandler GetContextMenuHandler() { return _menuHandler; }
            protected override CefDownloadHandler GetDownloadHandler() { return _downloadHandler; }
            protected override CefRenderHandler GetRenderHandler() { return _renderHandler; }
        }

        private sealed class WpfCefRenderHandler : CefRenderHandler
        {
            private readonly WpfCefBrowser _owner;

            public WpfCefRenderHandler(WpfCefBrowser owner) { _owner = owner; }

            protected override void GetViewRect(CefBrowser browser, out CefRectangle rect)
            {
                rect = new CefRectangle(0, 0, _owner._viewWidth, _owner._viewHeight);
            }

            protected override void OnPaint(CefBrowser browser, CefPaintElementType type, CefRectangle[] dirtyRects, IntPtr buffer, int width, int height)
            {
                _owner.Paint(buffer, width, height);
            }
        }
    }
}

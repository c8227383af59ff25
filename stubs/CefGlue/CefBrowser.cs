// Stand-in for the engine's browsers, hosts and frames (see CefRuntime.cs). A browser keeps its
// navigation history and a script context per page; the host offers the entry points that drive
// the client's handlers as the engine would: a right-click and a chosen menu command, a key
// event, a JS dialog, a download and a permission request. A windowless browser paints blank
// frames through its render handler; nothing else is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Xilium.CefGlue
{
    public abstract class CefClient
    {
        protected virtual CefContextMenuHandler GetContextMenuHandler() { return null; }
        protected virtual CefDownloadHandler GetDownloadHandler() { return null; }
        protected virtual CefJSDialogHandler GetJSDialogHandler() { return null; }
        protected virtual CefKeyboardHandler GetKeyboardHandler() { return null; }
        protected virtual CefFocusHandler GetFocusHandler() { return null; }
        protected virtual CefPermissionHandler GetPermissionHandler() { return null; }
        protected virtual CefRenderHandler GetRenderHandler() { return null; }

        internal CefContextMenuHandler ContextMenuHandler { get { return GetContextMenuHandler(); } }
        internal CefDownloadHandler DownloadHandler { get { return GetDownloadHandler(); } }
        internal CefJSDialogHandler JSDialogHandler { get { return GetJSDialogHandler(); } }
        internal CefKeyboardHandler KeyboardHandler { get { return GetKeyboardHandler(); } }
        internal CefFocusHandler FocusHandler { get { return GetFocusHandler(); } }
        internal CefPermissionHandler PermissionHandler { get { return GetPermissionHandler(); } }
        internal CefRenderHandler RenderHandler { get { return GetRenderHandler(); } }
    }

    public struct CefPoint
    {
        public CefPoint(int x, int y) : this() { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public struct CefRectangle
    {
        public CefRectangle(int x, int y, int width, int height) : this() { X = x; Y = y; Width = width; Height = height; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public sealed class CefBrowserSettings
    {
        /// <summary>Frames a second that a windowless browser paints at most.</summary>
        public int WindowlessFrameRate { get; set; }
    }

    public sealed class CefWindowInfo
    {
        private CefWindowInfo() { }

        public static CefWindowInfo Create() { return new CefWindowInfo(); }

        // The stand-in opens no window, so a parent window, bounds and name are not kept.
        public bool IsPopup { get; private set; }
        public bool Windowless { get; private set; }
        public bool TransparentPainting { get; private set; }

        public void SetAsChild(IntPtr parentHandle, CefRectangle rect)
        {
        }

        /// <summary>The browser paints through the client's render handler instead of a window.</summary>
        public void SetAsWindowless(IntPtr parentHandle, bool transparent)
        {
            Windowless = true;
            TransparentPainting = transparent;
        }

        public void SetAsPopup(IntPtr parentHandle, string name)
        {
            IsPopup = true;
        }
    }

    public sealed class CefFrame
    {
        private readonly CefBrowser _browser;
        private CefV8Context _context;

        internal CefFrame(CefBrowser browser) { _browser = browser; }

        public string Url { get; internal set; }

        public void LoadUrl(string url) { _browser.Navigate(url); }

        /// <summary>Runs a script that is one call into the page's registered functions (see CefRuntime.Run).</summary>
        public void ExecuteJavaScript(string code, string url, int line)
        {
            // url and line are ignored here. In CEF they only label the script in error messages.
            CefRuntime.Run(code, _context);
        }

        public CefV8Context GetV8Context() { return _context; }

        // A new page gets a new script context, which the render process handler fills.
        internal void CreateContext()
        {
            _context = new CefV8Context();
            var handler = CefRuntime.App == null ? null : CefRuntime.App.RenderProcessHandler;
            if (handler != null) handler.ContextCreated(_browser, this, _context);
        }
    }

    public sealed class CefBrowser
    {
        private readonly List<string> _history = new List<string>();
        private int _index = -1;
        private readonly CefFrame _mainFrame;
        private readonly CefBrowserHost _host;

        internal CefBrowser(CefBrowserHost host, bool isPopup)
        {
            _host = host;
            _mainFrame = new CefFrame(this);
            IsPopup = isPopup;
            IsValid = true;
        }

        public bool IsPopup { get; private set; }
        public bool IsValid { get; internal set; }
        public bool HasDocument { get { return _mainFrame.Url != null; } }
        public bool CanGoBack { get { return _index > 0; } }
        public bool CanGoForward { get { return _index < _history.Count - 1; } }

        public CefBrowserHost GetHost() { return _host; }
        public CefFrame GetMainFrame() { return _mainFrame; }

        public void GoBack() { if (CanGoBack) Show(--_index); }
        public void GoForward() { if (CanGoForward) Show(++_index); }
        public void Reload() { if (_index >= 0) Show(_index); }
        /// <summary>
        /// The stub keeps no cache, so this does exactly what Reload does.
        /// </summary>
        public void ReloadIgnoreCache() { Reload(); }

        internal void Navigate(string url)
        {
            if (string.IsNullOrEmpty(url)) return;
            _history.RemoveRange(_index + 1, _history.Count - _index - 1);
            _history.Add(url);
            Show(++_index);
        }

        private void Show(int index)
        {
            _mainFrame.Url = _history[index];
            _mainFrame.CreateContext();
            _host.Paint();
        }
    }

    public sealed class CefBrowserHost : IDisposable
    {
        private readonly CefClient _client;
        private readonly CefBrowser _browser;

        private CefBrowserHost(CefWindowInfo windowInfo, CefClient client)
        {
            _client = client;
            WindowInfo = windowInfo;
            _browser = new CefBrowser(this, windowInfo != null && windowInfo.IsPopup);
        }

        /// <summary>
        /// The settings are not read here, so WindowlessFrameRate never limits how often a
        /// windowless browser paints in this stub. In CEF, a windowless browser paints at most at
        /// that rate.
        /// </summary>
        public static CefBrowser CreateBrowserSync(CefWindowInfo windowInfo, CefClient client, CefBrowserSettings settings, string url)
        {
            var host = new CefBrowserHost(windowInfo, client);
            host._browser.Navigate(url);
            return host._browser;
        }

        public CefWindowInfo WindowInfo { get; private set; }
        public bool HasDevTools { get; private set; }
        public bool HasFocus { get; private set; }

        // The stand-in opens no window of its own.
        public IntPtr GetWindowHandle() { return IntPtr.Zero; }

        public void ShowDevTools(CefWindowInfo windowInfo, CefClient client, CefBrowserSettings browserSettings, CefPoint inspectElementAt)
        {
            // In this stub, only the flag is set and no developer tools window opens. In CEF, a
            // developer tools window opens for the browser and inspects the given point.
            HasDevTools = true;
        }

        /// <summary>
        /// forceClose is ignored and the browser becomes invalid at once. In CEF the close is
        /// asynchronous and, without force, the page's before-unload handler may run first.
        /// </summary>
        public void CloseBrowser(bool forceClose) { _browser.IsValid = false; }

        /// <summary>A windowless browser's view changed size: it paints again.</summary>
        public void WasResized() { Paint(); }

        // A windowless browser paints its view through the render handler. The stand-in lays out
        // no page: each frame is the blank page (white, or clear with transparent painting).
        internal void Paint()
        {
            var handler = WindowInfo != null && WindowInfo.Windowless && _client != null ? _client.RenderHandler : null;
            if (handler == null) return;
            CefRectangle rect;
            handler.ViewRect(_browser, out rect);
            if (rect.Width <= 0 || rect.Height <= 0) return;
            var frame = new byte[rect.Width * rect.Height * 4];
            if (!WindowInfo.TransparentPainting) for (int i = 0; i < frame.Length; i++) frame[i] = 0xFF;
            var buffer = Marshal.AllocHGlobal(frame.Length);
            try
            {
                Marshal.Copy(frame, 0, buffer, frame.Length);
                handler.Paint(_browser, CefPaintElementType.View, new[] { new CefRectangle(0, 0, rect.Width, rect.Height) }, buffer, rect.Width, rect.Height);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>Gaining focus tells the focus handler; focusing a focused browser does not.</summary>
        public void SetFocus(bool focus)
        {
            var gained = focus && !HasFocus;
            HasFocus = focus;
            var handler = _client == null ? null : _client.FocusHandler;
            if (gained && handler != null) handler.GotFocus(_browser);
        }

        // Mouse input reaches a page that the stand-in does not lay out: nothing is hit.
        public void SendMouseClickEvent(CefMouseEvent mouseEvent, CefMouseButtonType type, bool mouseUp, int clickCount) { }
        public void SendMouseMoveEvent(CefMouseEvent mouseEvent, bool mouseLeave) { }

        /// <summary>A key event goes to the keyboard handler; returns whether it handled it.</summary>
        public bool SendKeyEvent(CefKeyEvent keyEvent)
        {
            var handler = _client == null ? null : _client.KeyboardHandler;
            return handler != null && handler.KeyEvent(_browser, keyEvent, IntPtr.Zero);
        }

        /// <summary>
        /// A page opens a JS dialog. The dialog handler answers through the callback; returns the
        /// answer's success flag and input, false where the dialog was not answered.
        /// </summary>
        public bool RunJSDialog(CefJSDialogType dialogType, string messageText, string defaultPromptText, out string userInput)
        {
            var callback = new CefJSDialogCallback();
            var handler = _client == null ? null : _client.JSDialogHandler;
            bool suppress;
            // The handler's return value and suppress flag are ignored, so a dialog the handler
            // leaves unanswered returns false. In CEF, a handler that returns false gets the
            // default dialog.
            if (handler != null) handler.JSDialog(_browser, _browser.GetMainFrame().Url, dialogType, messageText, defaultPromptText, callback, out suppress);
            userInput = callback.UserInput;
            return callback.Success;
        }

        /// <summary>A page with a before-unload handler is left: true where the handler's answer lets it go.</summary>
        public bool RunBeforeUnloadDialog(string messageText, bool isReload)
        {
            var callback = new CefJSDialogCallback();
            var handler = _client == null ? null : _client.JSDialogHandler;
            // The handler's return value is ignored, so an unanswered dialog keeps the page. In
            // CEF, a handler that returns false gets the default dialog.
            if (handler != null) handler.BeforeUnloadDialog(_browser, messageText, isReload, callback);
            return callback.Success;
        }

        /// <summary>A right-click: builds the default menu for what was clicked and lets the handler change it.</summary>
        public CefMenuModel ShowContextMenu(CefContextMenuParams state)
        {
            var model = CefMenuModel.CreateDefault(state, _browser);
            var handler = _client == null ? null : _client.ContextMenuHandler;
            if (handler != null) handler.BeforeContextMenu(_browser, _browser.GetMainFrame(), state, model);
            return model;
        }

        /// <summary>A chosen menu command goes to the handler; the engine runs the navigation ones that it leaves.</summary>
        public bool RunContextMenuCommand(CefContextMenuParams state, int commandId)
        {
            var handler = _client == null ? null : _client.ContextMenuHandler;
            if (handler != null && handler.ContextMenuCommand(_browser, _browser.GetMainFrame(), state, commandId, CefEventFlags.None)) return true;
            switch ((CefMenuId)commandId)
            {
                case CefMenuId.Back: _browser.GoBack(); return true;
                case CefMenuId.Forward: _browser.GoForward(); return true;
                case CefMenuId.Reload: _browser.Reload(); return true;
                default: return false;
            }
        }

        /// <summary>A download that the page starts; see CefDownloadItem.</summary>
        public CefDownloadItem StartDownload(string url)
        {
            return CefDownloadItem.Start(_browser, _client == null ? null : _client.DownloadHandler, url);
        }

        public CefMediaAccessPermissionTypes RequestMediaAccessPermission(string requestingOrigin, CefMediaAccessPermissionTypes requestedPermissions)
        {
            var callback = new CefMediaAccessCallback();
            var handler = _client == null ? null : _client.PermissionHandler;
            if (handler == null || !handler.RequestMediaAccessPermission(_browser, _browser.GetMainFrame(), requestingOrigin, requestedPermissions, callback)) return CefMediaAccessPermissionTypes.None;
            return callback.Allowed;
        }

        public CefPermissionRequestResult ShowPermissionPrompt(ulong promptId, string requestingOrigin, CefPermissionRequestTypes requestedPermissions)
        {
            var callback = new CefPermissionPromptCallback();
            var handler = _client == null ? null : _client.PermissionHandler;
            if (handler == null || !handler.ShowPermissionPrompt(_browser, promptId, requestingOrigin, requestedPermissions, callback)) return CefPermissionRequestResult.Ignore;
            if (callback.Result.HasValue) handler.DismissPermissionPrompt(_browser, promptId, callback.Result.Value);
            return callback.Result ?? CefPermissionRequestResult.Ignore;
        }

        /// <summary>
        /// Releases nothing in this stub. In CefGlue, disposing a host releases its reference to
        /// the native object.
        /// </summary>
        public void Dispose() { }
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
        CapsLockOn = 1,
        ShiftDown = 2,
        ControlDown = 4,
        AltDown = 8,
        LeftMouseButton = 16,
        MiddleMouseButton = 32,
        RightMouseButton = 64,
    }

    public enum CefMouseButtonType { Left, Middle, Right }

    public sealed class CefMouseEvent
    {
        public int X { get; set; }
        public int Y { get; set; }
        public CefEventFlags Modifiers { get; set; }
    }

    public enum CefKeyEventType { RawKeyDown, KeyDown, KeyUp, Char }

    public sealed class CefKeyEvent
    {
        public CefKeyEventType EventType { get; set; }
        public int WindowsKeyCode { get; set; }
        public CefEventFlags Modifiers { get; set; }
    }

    public abstract class CefKeyboardHandler
    {
        protected virtual bool OnKeyEvent(CefBrowser browser, CefKeyEvent keyEvent, IntPtr osEvent) { return false; }

        internal bool KeyEvent(CefBrowser browser, CefKeyEvent keyEvent, IntPtr osEvent) { return OnKeyEvent(browser, keyEvent, osEvent); }
    }

    public abstract class CefFocusHandler
    {
        protected virtual void OnGotFocus(CefBrowser browser) { }

        internal void GotFocus(CefBrowser browser) { OnGotFocus(browser); }
    }

    public enum CefPaintElementType { View, Popup }

    public abstract class CefRenderHandler
    {
        protected abstract void GetViewRect(CefBrowser browser, out CefRectangle rect);

        protected abstract void OnPaint(CefBrowser browser, CefPaintElementType type, CefRectangle[] dirtyRects, IntPtr buffer, int width, int height);

        internal void ViewRect(CefBrowser browser, out CefRectangle rect) { GetViewRect(browser, out rect); }

        internal void Paint(CefBrowser browser, CefPaintElementType type, CefRectangle[] dirtyRects, IntPtr buffer, int width, int height) { OnPaint(browser, type, dirtyRects, buffer, width, height); }
    }

    public enum CefJSDialogType { Alert, Confirm, Prompt }

    public sealed class CefJSDialogCallback : IDisposable
    {
        internal bool Success { get; private set; }
        internal string UserInput { get; private set; }

        public void Continue(bool success, string userInput)
        {
            Success = success;
            UserInput = userInput;
        }

        /// <summary>
        /// Empty in this stub. In CefGlue, disposing releases the native callback.
        /// </summary>
        public void Dispose() { }
    }

    public abstract class CefJSDialogHandler
    {
        protected virtual bool OnJSDialog(CefBrowser browser, string originUrl, CefJSDialogType dialogType, string message_text, string default_prompt_text, CefJSDialogCallback callback, out bool suppress_message)
        {
            suppress_message = false;
            return false;
        }

        protected virtual bool OnBeforeUnloadDialog(CefBrowser browser, string messageText, bool isReload, CefJSDialogCallback callback) { return false; }
        protected virtual void OnResetDialogState(CefBrowser browser) { }
        protected virtual void OnDialogClosed(CefBrowser browser) { }

        internal bool JSDialog(CefBrowser browser, string originUrl, CefJSDialogType dialogType, string messageText, string defaultPromptText, CefJSDialogCallback callback, out bool suppressMessage)
        {
            return OnJSDialog(browser, originUrl, dialogType, messageText, defaultPromptText, callback, out suppressMessage);
        }

        internal bool BeforeUnloadDialog(CefBrowser browser, string messageText, bool isReload, CefJSDialogCallback callback) { return OnBeforeUnloadDialog(browser, messageText, isReload, callback); }
    }
}

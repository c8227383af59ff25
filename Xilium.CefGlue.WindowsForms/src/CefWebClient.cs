/*
 * Gives the engine the handlers of one CefWebBrowser control: the menu, JavaScript-dialog and
 * keyboard handlers are built once in the constructor around that control, while the focus handler
 * is made without it.
 */
namespace Xilium.CefGlue.WindowsForms.Controls
{
    /// <summary>The client of a CefWebBrowser's browser: hands on the control's handlers.</summary>
    internal sealed class CefWebClient : CefClient
    {
        private readonly CefWebBrowser _core;
        private readonly CefContextMenuHandler _menuHandler;
        private readonly CefJSDialogHandler _dialogHandler;
        private readonly CefKeyboardHandler _keyboardHandler;
        private readonly CefFocusHandler _focusHandler = new CefWebFocusHandler();

        public CefWebClient(CefWebBrowser core, CefClientConfig config)
        {
            _core = core;
            // With DiableContextMenu set the control gets CefWebMenuHandler, otherwise
            // CefMenuHandler; both are given the control.
            _menuHandler = config.DiableContextMenu ? (CefContextMenuHandler)new CefWebMenuHandler(core) : new CefMenuHandler(core);
            _dialogHandler = new CefWebJsDialogHandler(core);
            _keyboardHandler = new CefWebKeyboardHandler(core);
        }

        protected override CefContextMenuHandler GetContextMenuHandler() { return _menuHandler; }
        /// <summary>
        /// Read from the control on each call, so a download handler set on the control after
        /// construction is still the one used.
        /// </summary>
        protected override CefDownloadHandler GetDownloadHandler() { return _core.DownloadHandler; }
        protected override CefJSDialogHandler GetJSDialogHandler() { return _dialogHandler; }
        protected override CefKeyboardHandler GetKeyboardHandler() { return _keyboardHandler; }
        protected override CefFocusHandler GetFocusHandler() { return _focusHandler; }
    }
}

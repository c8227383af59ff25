using System;

namespace Xilium.CefGlue.WPF {
    /// <summary>
    /// 函数 右键事件
    /// </summary>
    internal sealed class WpfCefContextMenuHandler : CefContextMenuHandler {
        /// <summary>
        /// 声明
        /// </summary>
        private WpfCefBrowser _owner;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner"></param>
        public WpfCefContextMenuHandler(WpfCefBrowser owner) {
            if (owner == null) { throw new ArgumentNullException("owner"); }
            this._owner = owner;
        }

        /// <summary>
        /// 函数
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="frame"></param>
        /// <param name="state"></param>
        /// <param name="model"></param>
        protected override void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model) {
            // The host's menu is shown with the clicked item's source address before the native
            // items are removed.
            this._owner.ContextMenuShow(state.SourceUrl);

            // Clearing the model leaves no items, so Chromium shows no menu of its own and only
            // the host's menu appears.
            model.Clear();
        }

    }
}

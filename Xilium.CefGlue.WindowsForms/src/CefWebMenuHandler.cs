/*
 * Empties every context menu before it is shown and, when a command arrives, clicks the first
 * MenuItem in commandItems whose id matches before deferring to the base handler.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms
{
    class CefWebMenuHandler : CefContextMenuHandler
    {
        private List<CommandItem> commandItems = new List<CommandItem>();
        private CefWebBrowser _core;

        public CefWebMenuHandler(CefWebBrowser browser)
        {
            _core = browser;
        }

        protected override void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model)
        {
            // Clearing the model removes all default entries, so no menu appears.
            model.Clear();
        }

        protected override bool OnContextMenuCommand(CefBrowser browser, CefFrame frame, CefContextMenuParams state, int commandId, CefEventFlags eventFlags)
        {
            foreach (CommandItem item in commandItems)
            {
                if (item.id == commandId)
                {
                    item.item.PerformClick();
                    break;
                }
            }

            return base.OnContextMenuCommand(browser, frame, state, commandId, eventFlags);
        }
    }

    /// <summary>
    /// Pairs a CEF menu command id with the WinForms MenuItem clicked for it.
    /// </summary>
    class CommandItem
    {
        public int id;
        public MenuItem item;
    }
}

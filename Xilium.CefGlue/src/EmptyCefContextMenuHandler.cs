/*
 * Removes every item from the menu model handed to the context-menu callback, leaving the menu
 * empty.
 */
using Xilium.CefGlue.Interop;

namespace Xilium.CefGlue
{
    public class EmptyCefContextMenuHandler : CefContextMenuHandler
    {
        protected override void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model)
        {
            model.Clear();
        }
    }
}

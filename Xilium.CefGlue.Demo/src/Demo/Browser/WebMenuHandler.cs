/*
 * Adjusts browser context menus: before display it removes the view-source and print entries and
 * appends a reload item plus custom item 9001. When a command is chosen, it handles 9001 itself by
 * opening a help page and passes every other command to the base handler.
 */
using Xilium.CefGlue;
using System.Diagnostics;

namespace Xilium.CefGlue.Demo.Browser
{
    internal sealed class WebMenuHandler : CefContextMenuHandler
    {
        private readonly WebBrowser _core;


        public WebMenuHandler(WebBrowser core)
        {
            _core = core;
        }

        protected override void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model)
        {
			// A null label is treated as the item being absent, so Remove runs only for entries
			// the menu holds.
			if (model.GetLabel((int)CefMenuId.ViewSource) != null)
				model.Remove((int)CefMenuId.ViewSource);
			if (model.GetLabel((int)CefMenuId.Print) != null)
				model.Remove((int)CefMenuId.Print);

			model.AddItem((int)CefMenuId.Reload, "重新加载");
			model.AddItem(9001, "使用帮助");
        }

		protected override bool OnContextMenuCommand(CefBrowser browser, CefFrame frame, CefContextMenuParams state, int commandId, CefEventFlags eventFlags)
		{
			switch (commandId)
			{
				// Returning true marks 9001 as handled instead of deferring to the base class.
				case 9001:
					Process.Start("http://www.help-site.example/pc/index?device=exe");
					return true;

			}
			return base.OnContextMenuCommand(browser, frame, state, commandId, eventFlags);
		}
    }
}

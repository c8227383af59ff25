/*
 * Builds the browser's right-click menu and runs the command the user picks. OnBeforeContextMenu
 * discards CEF's default entries and adds navigation entries. It adds copy, search and link or
 * image entries depending on what was clicked, then appends the host control's WinForms
 * ContextMenu entries under generated ids that it records in commandItems. OnContextMenuCommand
 * maps the chosen id back: it handles fixed ids directly and otherwise clicks the matching host
 * MenuItem, so it depends on the list filled by the latest OnBeforeContextMenu call.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;


namespace Xilium.CefGlue.WindowsForms
{
    class CefMenuHandler : CefContextMenuHandler
    {
        CefWebBrowser webBrowser;
        private const int Copy = 100;
        private const int GoBack = 200;
        private const int GoForward = 300;
        private const int Reload = 350;
        private const int Search = 500;
        private const int LinkUrl = 26503;
        private const int Insert = 26608;
        private const int Download = 1006;

        /// <summary>
        /// Pairs each generated id with its host MenuItem; it is rebuilt for every menu, so ids
        /// from an earlier menu never match a later command.
        /// </summary>
        private List<CommandItem> commandItems = new List<CommandItem>();
        public CefMenuHandler(CefWebBrowser browser)
        {
            webBrowser = browser;
        }




        protected override void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model)
        {
            // Clearing drops CEF's built-in entries, leaving only the ones added below.
            if (model.Count > 0) model.Clear();
            commandItems.Clear();
            model.AddItem(GoBack, "返回");
            model.AddItem(GoForward, "前进");
            model.AddItem(Reload, "刷新");

            // Ids for the host window's own entries start just above Download, so that none of
            // them shares an id with a fixed command.
            int id = Download + 1;
            model.AddSeparator();


            //复制
            if (state.SelectionText != null)
            {
                model.AddItem(Copy, "复制");
                string search = state.SelectionText;
                // Only the label is shortened: a 45-character selection shows its first 30
                // characters plus "...", while the search itself still uses the full selection.
                if (search.Length > 30)
                {
                    search = search.Substring(0, 30) + "...";
                }
                model.AddItem(Search, "搜索\"" + search + "\"");
            }
            if (state.LinkUrl != null)
            {
                model.AddItem(LinkUrl, "复制文章链接");
            }

            //图片
            if (state.MediaType == CefContextMenuMediaType.Image)
            {
                model.AddItem(Download, "复制图片链接");
            }


            //返回
            if (browser.CanGoBack)
            {
                model.SetEnabled(GoBack, true);
            }
            else
            {
                model.SetEnabled(GoBack, false);
            }

            //前进
            if (browser.CanGoForward)
            {
                model.SetEnabled(GoForward, true);
            }
            else
            {
                model.SetEnabled(GoForward, false);
            }



            //自定义菜单
            if (webBrowser.ContextMenu != null)
            {
                // Each host menu entry, separators included, gets the next id from 1007 up and is
                // recorded in commandItems, so ids stay in step with the host menu's order.
                foreach (MenuItem item in webBrowser.ContextMenu.MenuItems)
                {

                    // A separator adds no selectable entry, yet it still takes an id and a record
                    // below, so host items A, -, B get ids 1007 and 1009.
                    if (item.Text == "-") model.AddSeparator();
                    else model.AddItem(id, item.Text);


                    CommandItem cmd = new CommandItem();
                    cmd.id = id;
                    cmd.item = item;
                    commandItems.Add(cmd);
                    id++;
                }
            }
            

            base.OnBeforeContextMenu(browser, frame, state, model);
        }

        protected override bool OnContextMenuCommand(CefBrowser browser, CefFrame frame, CefContextMenuParams state, int commandId, CefEventFlags eventFlags)
        {
            // Returning true marks the command as handled, and returning false leaves it to CEF's
            // own handling.
            switch (commandId)
            {
                // Copy is added to the menu only when SelectionText was non-null.
                case Copy:
                    Clipboard.SetText(state.SelectionText);
                    return true;
                case GoBack:
                    browser.GoBack();
                    return true;
                case GoForward:
                    browser.GoForward();
                    return true;
                case Reload:
                    browser.ReloadIgnoreCache();
                    return true;
                case 400:
                    var host = browser.GetHost();

                    var windowInfo = CefWindowInfo.Create();
                    windowInfo.SetAsPopup(IntPtr.Zero, "DevTools");
                    host.ShowDevTools(windowInfo, new DevToolsWebClient(), new CefBrowserSettings(), new CefPoint(0, 0));
                    return true;
                case Search:
                    // EscapeDataString percent-encodes the selection so that spaces, ampersands
                    // and non-ASCII text stay inside the query value; for example "a&b c" becomes
                    // "a%26b%20c".
                    browser.GetMainFrame().LoadUrl("https://weixin.sogou.com/weixin?type=2&query=" + Uri.EscapeDataString(state.SelectionText));
                    return true;
                case LinkUrl:
                    if (state.LinkUrl != null)  Clipboard.SetText(state.LinkUrl);
                    return true;
                
                // Download is the id given to the image entry, and it copies the image's source
                // URL to the clipboard rather than fetching the image.
                case Download:
                    if(state.SourceUrl != null)
                    {
                            Clipboard.SetText(state.SourceUrl);
                    }
                    return true;
                case Insert:
                    if (state.SourceUrl != null)
                    {
                        Clipboard.SetText(state.SourceUrl);
                        string escapedUrl = state.SourceUrl.Replace("\\", "\\\\").Replace("'", "\\'");
                        browser.GetMainFrame().ExecuteJavaScript("insertImage('" + escapedUrl + "')", browser.GetMainFrame().Url, 0);
                    }
                    return true;
                // A host menu entry runs its own click; other unhandled ids are left to CEF's
                // default processing.
                default:
                    // Only ids recorded while the current menu was built can be found here.
                    CommandItem hostItem = commandItems.Find(c => c.id == commandId);
                    if (hostItem == null) return false;
                    // PerformClick raises the host item's Click event, so its handlers run as if
                    // that WinForms item had been clicked; the call goes through
                    // webBrowser.InvokeIfRequired.
                    webBrowser.InvokeIfRequired(hostItem.item.PerformClick);
                    return true;
            }
        }

        

        class DevToolsWebClient : CefClient
        {
        }
    }
}

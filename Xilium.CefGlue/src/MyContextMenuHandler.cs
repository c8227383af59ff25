/*
 * Suppresses the whole context menu when any item label contains the Chinese "view source" text.
 * Labels are scanned in order and the scan stops at the first match.
 */
using System;
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    public class MyContextMenuHandler : CefContextMenuHandler
    {
        protected override void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model)
        {
            bool hasViewSource = false;
            List<string> menuItems = new List<string>();

            // 遍历菜单项，记录菜单项的文本
            for (int i = 0; i < model.Count; i++)
            {
                string menuLabel = model.GetLabelAt(i);
               // Items with an empty or null label are skipped and never matched.
               if (!string.IsNullOrEmpty(menuLabel))
                {
                }
                else
                {
                    continue;
                }

                menuItems.Add(menuLabel);

                // 如果菜单项包含 "查看源代码"，则表示该菜单项存在
                if (menuLabel.Contains("查看源代码"))
                {
                    hasViewSource = true;
                    break;  // 找到了，退出循环
                }
            }

            // 如果菜单项存在 "查看源代码"，清空菜单
            if (hasViewSource)
            {
                // Removes every item, including those before the match; CEF shows no menu when the
                // model is empty.
                model.Clear();
            }
        }
    }
}

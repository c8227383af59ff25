/*
 * Plain data holder for one context-menu entry: its kind, label, command and group numbers, an
 * optional represented object and, for submenus, child entries.
 */
using System.Collections.Generic;
using Foundation;

namespace Xilium.CefGlue
{
    internal class MenuItem
    {
        public string label;
        public MenuItemType type;

        public int command;
        public int group;

        public int tag;
        public NSObject representedObject;

        /// <summary>
        /// Left null by the constructor; holds the child entries of a submenu.
        /// </summary>
        public List<MenuItem> Items;

        public MenuItem(MenuItemType type = MenuItemType.Regular, string label = "", int command = 0, int group = 0, NSObject representedObject = null)
        {
            this.type = type;
            this.label = label;
            this.command = command;
            this.group = group;
            this.representedObject = representedObject;
        }
    }

    internal enum MenuItemType
    {
        Regular,
        Separator,
        Check,
        Radio,
        Menu
    }
}

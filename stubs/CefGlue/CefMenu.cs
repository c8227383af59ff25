// Stand-in for the engine's context menus (see CefRuntime.cs): a menu model is a real list of
// items, and a right-click builds the default menu for what was clicked.
using System;
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    public enum CefMenuId
    {
        Back = 100,
        Forward = 101,
        Reload = 102,
        Copy = 113,
        Print = 131,
        ViewSource = 132,
    }

    /// <summary>
    /// Only three of CEF's item types; CEF also has check, radio and submenu items, so Separator
    /// has the value 2 here rather than CEF's 4.
    /// </summary>
    public enum CefMenuItemType { None, Command, Separator }

    public enum CefContextMenuMediaType { None, Image, Video, Audio, File, Plugin }

    /// <summary>What was right-clicked: a selection, a link, an image, or else the page.</summary>
    public sealed class CefContextMenuParams
    {
        public string SelectionText { get; set; }
        public string LinkUrl { get; set; }
        public string SourceUrl { get; set; }
        public CefContextMenuMediaType MediaType { get; set; }
    }

    public sealed class CefMenuModel
    {
        private sealed class Item
        {
            public int CommandId;
            public string Label;
            public CefMenuItemType Type;
            public bool Enabled = true;
        }

        private readonly List<Item> _items = new List<Item>();

        public int Count { get { return _items.Count; } }

        public bool Clear() { _items.Clear(); return true; }

        public bool AddItem(int commandId, string label)
        {
            _items.Add(new Item { CommandId = commandId, Label = label, Type = CefMenuItemType.Command });
            return true;
        }

        public bool AddSeparator()
        {
            _items.Add(new Item { CommandId = -1, Label = string.Empty, Type = CefMenuItemType.Separator });
            return true;
        }

        public bool RemoveAt(int index)
        {
            if (index < 0 || index >= _items.Count) return false;
            _items.RemoveAt(index);
            return true;
        }

        public bool Remove(int commandId) { return RemoveAt(IndexOf(commandId)); }

        /// <summary>
        /// An index out of range throws from the list here, unlike CEF, which returns -1; a
        /// separator gives -1 as in CEF, because AddSeparator stores -1 as its id.
        /// </summary>
        public int GetCommandIdAt(int index) { return _items[index].CommandId; }

        public string GetLabelAt(int index) { return index >= 0 && index < _items.Count ? _items[index].Label : null; }

        /// <summary>Null where no item has the command id.</summary>
        public string GetLabel(int commandId) { return GetLabelAt(IndexOf(commandId)); }

        public CefMenuItemType GetItemTypeAt(int index) { return index >= 0 && index < _items.Count ? _items[index].Type : CefMenuItemType.None; }

        public bool SetEnabled(int commandId, bool enabled)
        {
            var index = IndexOf(commandId);
            if (index < 0) return false;
            _items[index].Enabled = enabled;
            return true;
        }

        public bool IsEnabled(int commandId)
        {
            var index = IndexOf(commandId);
            return index >= 0 && _items[index].Enabled;
        }

        private int IndexOf(int commandId) { return _items.FindIndex(i => i.CommandId == commandId && i.Type != CefMenuItemType.Separator); }

        internal static CefMenuModel CreateDefault(CefContextMenuParams state, CefBrowser browser)
        {
            var model = new CefMenuModel();
            if (state.SelectionText != null) model.AddItem((int)CefMenuId.Copy, "复制");
            if (state.SelectionText != null || state.LinkUrl != null || state.MediaType != CefContextMenuMediaType.None) return model;
            model.AddItem((int)CefMenuId.Back, "返回");
            model.SetEnabled((int)CefMenuId.Back, browser.CanGoBack);
            model.AddItem((int)CefMenuId.Forward, "前进");
            model.SetEnabled((int)CefMenuId.Forward, browser.CanGoForward);
            model.AddItem((int)CefMenuId.Reload, "重新加载");
            model.AddSeparator();
            model.AddItem((int)CefMenuId.Print, "打印...");
            model.AddItem((int)CefMenuId.ViewSource, "查看源代码");
            return model;
        }
    }

    public abstract class CefContextMenuHandler
    {
        protected virtual void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model) { }

        protected virtual bool OnContextMenuCommand(CefBrowser browser, CefFrame frame, CefContextMenuParams state, int commandId, CefEventFlags eventFlags) { return false; }

        internal void BeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model) { OnBeforeContextMenu(browser, frame, state, model); }

        internal bool ContextMenuCommand(CefBrowser browser, CefFrame frame, CefContextMenuParams state, int commandId, CefEventFlags eventFlags) { return OnContextMenuCommand(browser, frame, state, commandId, eventFlags); }
    }
}

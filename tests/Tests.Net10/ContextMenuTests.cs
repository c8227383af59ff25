/*
 * Tests whether a context menu handler empties the menu, using a synchronously created browser and
 * ShowContextMenu, which returns the menu the handler leaves behind.
 */
using Xilium.CefGlue;
using Xunit;

namespace Tests
{
    public class ContextMenuTests
    {
        /// <summary>
        /// The host reaches the handler only through this client's GetContextMenuHandler.
        /// </summary>
        sealed class Client : CefClient
        {
            readonly CefContextMenuHandler _handler;
            public Client(CefContextMenuHandler handler) { _handler = handler; }
            protected override CefContextMenuHandler GetContextMenuHandler() { return _handler; }
        }

        static CefBrowserHost Host(CefContextMenuHandler handler)
        {
            return CefBrowserHost.CreateBrowserSync(CefWindowInfo.Create(), new Client(handler), new CefBrowserSettings(), "http://localhost/page").GetHost();
        }

        [Fact]
        public void MyContextMenuHandler_EmptiesOnlyTheMenuWithViewSource()
        {
            var host = Host(new MyContextMenuHandler());

            // Plain page parameters give an empty menu, but a menu for selected text keeps its
            // items, with that label first.
            Assert.Equal(0, host.ShowContextMenu(new CefContextMenuParams()).Count);
            var selectionMenu = host.ShowContextMenu(new CefContextMenuParams { SelectionText = "text" });
            Assert.Equal("复制", selectionMenu.GetLabelAt(0));
        }

        [Fact]
        public void EmptyCefContextMenuHandler_EmptiesEveryMenu()
        {
            var host = Host(new EmptyCefContextMenuHandler());

            Assert.Equal(0, host.ShowContextMenu(new CefContextMenuParams()).Count);
            Assert.Equal(0, host.ShowContextMenu(new CefContextMenuParams { SelectionText = "text" }).Count);
        }
    }
}

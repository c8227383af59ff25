/*
 * Opens a developer tools popup for the browser when the 0x7B key is pressed while
 * CefWebApp.EnableShowDevTools is set, and lets every key event continue unhandled.
 */
using System;

namespace Xilium.CefGlue.WindowsForms
{
    using Xilium.CefGlue.WindowsForms.Controls;

    public class KeyboardHandler : CefKeyboardHandler
    {
        protected override bool OnKeyEvent(CefBrowser browser, CefKeyEvent keyEvent, IntPtr osEvent)
        {

            if (CefWebApp.EnableShowDevTools)
            {
                switch (keyEvent.WindowsKeyCode)
                {
                    case 0x7B:
                        // Only the raw key-down opens the tools, so key-up and character events
                        // for the same press add no window.
                        if (keyEvent.EventType.Equals(CefKeyEventType.RawKeyDown))
                        {
                            var windowInfo = CefWindowInfo.Create();
                            // No parent window handle is given for the popup.
                            windowInfo.SetAsPopup(IntPtr.Zero, "DevTools");
                            browser.GetHost().ShowDevTools(windowInfo
                                , new CefWebBrowser.DevToolsWebClient()
                                , new CefBrowserSettings(), new CefPoint(0, 0));
                        }
                        break;
                }
            }

            // False leaves every key, 0x7B included, to the browser's normal handling.
            return false;
        }
    }
}

/*
 * Routes a WebView's UI-delegate callbacks to its CefBrowser: context menu building goes to
 * browser.WebViewUIGetContextMenuItems, and mouse movement over an editable view forces the I-beam
 * cursor.
 */
using Foundation;
using AppKit;
using WebKit;
using WinApi;
using ObjCRuntime;

namespace Xilium.CefGlue
{
    internal class CefWebViewUIDelegate : WebUIDelegate
    {
        CefBrowser browser;

        public CefWebViewUIDelegate(CefBrowser browser)
        {
            this.browser = browser;
        }

        public override NSMenuItem[] UIGetContextMenuItems(WebView sender, NSDictionary forElement, NSMenuItem[] defaultMenuItems)
        {
            return browser.WebViewUIGetContextMenuItems(sender, forElement, defaultMenuItems);
        }

        // Keep the I-beam cursor over an editable WebView unless only Shift is held.
        public override void UIMouseDidMoveOverElement(WebView sender, NSDictionary elementInformation, NSEventModifierMask modifierFlags)
        {
            // Masking to device-independent flags drops other bits, so Shift alone equals
            // ShiftKeyMask and leaves the cursor alone, while Shift with Command does not and
            // still gets the I-beam.
            if (browser.webView.Editable && (modifierFlags & NSEventModifierMask.DeviceIndependentModifierFlagsMask) != NSEventModifierMask.ShiftKeyMask)
            {
                NSCursor.IBeamCursor.Set();
            }
        }
    }
}

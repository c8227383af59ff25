/*
 * Handles WebKit editing-delegate callbacks for a CefBrowser's web view. Editing commands named by
 * selector are mapped to actions: tab indents list items through script, back-tab and cancel are
 * sent as Win32 key messages to the view's superview handle, and arrow moves scroll the page when
 * the view is not editable. Horizontal scrolling is done by building a ScrollWheelEvent, an
 * NSEvent subclass whose event properties return fixed values, and handing it to the window's
 * first responder. Selection changes are refused while the right mouse button is down.
 */
using System;
using Foundation;
using MacBridge;
using AppKit;
using WebKit;
using MacApi;
using WinApi;
using CoreGraphics;
using ObjCRuntime;
using System.Runtime.InteropServices;

namespace Xilium.CefGlue
{
    internal class CefWebViewEditingDelegate : NSObject
    {
        /// <summary>
        /// Browser whose webView every command acts on.
        /// </summary>
        CefBrowser browser;

        public CefWebViewEditingDelegate(CefBrowser browser)
        {
            this.browser = browser;
        }

        // This method is generally responsible for WebView functionality that's 'missing' in WebKit (e.g. keyboard shortcuts / commands).
        // In real Safari/WebView, this is done with WebKeyBindings and WebActionDispatcher.  For Cef/Awesomium, we have to fake it.
        [Export("webView:doCommandBySelector:")]
        public virtual bool DoCommandBySelector(WebView webView, Selector selector)
        {
            // A true return tells WebKit the command was handled; false leaves it to default
            // handling, which is also what any exception thrown by a handler yields.
            try
            {
                switch (selector.Name)
                {
                    case "insertTab:":
                        return InsertIndent();

                    case "insertBacktab:":
                        // Back-tab is sent as a TAB keydown and keyup pair to the host handle,
                        // with lParam zero.
                        SendWmKey(GetHostHandle(), VirtualKeyShort.TAB, IntPtr.Zero);
                        return true;

                    case "cancelOperation:":
                        // In Awesomium, this triggers its AddressBarCanceled event
                        SendWmKey(GetHostHandle(), VirtualKeyShort.ESCAPE, IntPtr.Zero);
                        return true;

                    case "moveDown:":
                        return MoveDown();

                    case "moveUp:":
                        return MoveUp();

                    case "moveLeft:":
                        return MoveLeft();

                    case "moveRight:":
                        return MoveRight();

                    // Leave command buffer alone when ignoring commands.
                    default:
                        return false;
                }
            }
            catch (System.Exception) { }
            return false;
        }

        // Refuse selection changes while the right mouse button is held.
        [Export("webView:shouldChangeSelectedDOMRange:toDOMRange:affinity:stillSelecting:")]
        public virtual bool WebViewShouldChangeSelectedDOMRange(WebView webView, DomRange range, DomRange proposedRange, NSSelectionAffinity affinity, bool stillSelecting)
        {
            // Bit 1 (value 2) of the pressed-buttons mask is the right button. With left and right
            // down the mask is 3, and 3 & 2 = 2, so the change is refused; with only the left
            // button, 1 & 2 = 0 and it is allowed.
            return (nuint)0 == ((nuint)2 & NSEvent.CurrentPressedMouseButtons);
        }

        /// <summary>
        /// Up and down scroll one line through scrollLineUp: and scrollLineDown: when the view is
        /// not editable; in an editable view they return false, so WebKit's own handling runs.
        /// </summary>
        public virtual bool MoveUp()
        {
            if (browser.webView.Editable)
            {
                return false;
            }
            browser.webView.TryToPerformwith(new Selector("scrollLineUp:"), null);
            return true;
        }

        public virtual bool MoveDown()
        {
            if (browser.webView.Editable)
            {
                return false;
            }
            browser.webView.TryToPerformwith(new Selector("scrollLineDown:"), null);
            return true;
        }

        public virtual bool MoveLeft()
        {
            if (browser.webView.Editable)
            {
                return false;
            }
            // Left uses a horizontal delta of 1 and right uses -1, with no vertical movement. A
            // missing window or first responder means nothing scrolls, but the command still
            // counts as handled.
            ScrollWheelEvent ev = new ScrollWheelEvent(browser.webView, 1, 0);
            browser.webView.Window?.FirstResponder?.ScrollWheel(ev);
            return true;
        }

        public virtual bool MoveRight()
        {
            if (browser.webView.Editable)
            {
                return false;
            }
            ScrollWheelEvent ev = new ScrollWheelEvent(browser.webView, -1, 0);
            browser.webView.Window?.FirstResponder?.ScrollWheel(ev);
            return true;
        }

        public virtual void SendWmKey(IntPtr handle, VirtualKeyShort key, IntPtr lParam)
        {
            // keydown then keyup.  keydown is required to trigger Vue enter event.
            Win32.SendMessage(handle, WM.KEYDOWN, new IntPtr((int)key), lParam);
            Win32.SendMessage(handle, WM.KEYUP, new IntPtr((int)key), lParam);
        }

        // This returns false when we aren't handling the tab key and the keyboard handler should stay in charge.
        public virtual bool InsertIndent()
        {
            // Detect if tab pressed should indent only certain blocks, such as list items for example.
            string scriptStr = "(function() { var node = document.getSelection().anchorNode; while (node) { if (node.nodeName == 'LI') { document.execCommand('indent'); return true; } node = node.parentNode; } })()";
            // The script indents and returns true only when the selection's anchor has an LI
            // ancestor; otherwise the function ends without a value, and anything but an NSNumber
            // true gives false.
            NSNumber retval = browser.webView.WindowScriptObject.EvaluateWebScript(scriptStr) as NSNumber;
            return null != retval && retval.BoolValue;
        }

        // We are assuming CEF is our WebView, so this is really just a shortcut to its CefHost.Handle.
        public virtual IntPtr GetHostHandle()
        {
            // Returns zero when the web view has no superview.
            NSView parent = browser.webView.Superview;
            return (parent == null) ? IntPtr.Zero : parent.Handle;
        }
    }

    // Fakes a ScrollWheel Mac event for when we need to mimic scroll behavior.
    [Register(IsWrapper = false, Name = "ScrollWheelEvent")]
    internal class ScrollWheelEvent : NSEvent
    {
        NSWindow w;
        nfloat dx, dy;
        CGPoint p;

        /// <summary>
        /// Captures the view's window at construction, and the event keeps reporting that window.
        /// </summary>
        public ScrollWheelEvent(NSView v, nfloat dx, nfloat dy)
        {
            w = v.Window;
            this.dx = dx;
            this.dy = dy;
            // Location is the view's centre, taken from its own bounds, converted to window
            // coordinates.
            p = v.ConvertPointToView(new CGPoint(v.Bounds.GetMidX(), v.Bounds.GetMidY()), null);
        }

        [Export("window")]
        public override NSWindow Window
        {
            get
            {
                return w;
            }
        }

        [Export("windowNumber")]
        public override nint WindowNumber
        {
            get
            {
                return w.WindowNumber;
            }
        }

        [Export("type")]
        public override NSEventType Type
        {
            get
            {
                return NSEventType.ScrollWheel;
            }
        }

        [Export("subtype")]
        public override short Subtype
        {
            get
            {
                return ((short)NSMouseEventSubType.TabletPoint);
            }
        }

        [Export("locationInWindow")]
        public override CGPoint LocationInWindow
        {
            get
            {
                return p;
            }
        }

        [Export("deltaX")]
        public override nfloat DeltaX
        {
            get
            {
                return dx;
            }
        }

        [Export("deltaY")]
        public override nfloat DeltaY
        {
            get
            {
                return dy;
            }
        }

        /// <summary>
        /// Scrolling deltas mirror DeltaX and DeltaY, so a consumer reading either pair gets the
        /// same 1 or -1 step.
        /// </summary>
        [Export("scrollingDeltaX")]
        public override nfloat ScrollingDeltaX
        {
            get
            {
                return dx;
            }
        }

        [Export("scrollingDeltaY")]
        public override nfloat ScrollingDeltaY
        {
            get
            {
                return dy;
            }
        }

        /// <summary>
        /// Modifier flags, both phases and the precise and inverted flags are zero or false, so the
        /// event reads as one unmodified, non-precise wheel step.
        /// </summary>
        [Export("modifierFlags")]
        public override NSEventModifierMask ModifierFlags
        {
            get
            {
                return 0;
            }
        }

        [Export("phase")]
        public override NSEventPhase Phase
        {
            get
            {
                return 0;
            }
        }

        [Export("momentumPhase")]
        public override NSEventPhase MomentumPhase
        {
            get
            {
                return 0;
            }
        }

        [Export("isDirectionInvertedFromDevice")]
        public override bool IsDirectionInvertedFromDevice
        {
            get
            {
                return false;
            }
        }
  
        [Export("hasPreciseScrollingDeltas")]
        public override bool HasPreciseScrollingDeltas
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Underscore-prefixed selectors are answered as well: scroll count zero, and unaccelerated
        /// deltas equal to the raw ones.
        /// </summary>
        [Export("_scrollCount")]
        public virtual nfloat ScrollCount ()
        {
            return 0;
        }

        [Export("_unacceleratedScrollingDeltaX")]
        public virtual nfloat UnacceleratedScrollingDeltaX()
        {
            return dx;
        }

        [Export("_unacceleratedScrollingDeltaY")]
        public virtual nfloat UnacceleratedScrollingDeltaY()
        {
            return dy;
        }
    }
}

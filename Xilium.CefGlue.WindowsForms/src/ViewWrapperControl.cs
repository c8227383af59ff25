/*
 * Wraps a WebKit web view as a Windows Forms control whose CreateView hands that native macOS view
 * back.
 */
using System;
using System.Windows.Forms;
using AppKit;

namespace Xilium.CefGlue.WindowsForms
{
    class ViewWrapperControl : Control, IMacNativeControl
    {
        private WebKit.WebView view;

        public ViewWrapperControl(WebKit.WebView view)
        {
            this.view = view;
        }

        /// <summary>
        /// Returns the view passed to the constructor on every call, rather than building a new
        /// one.
        /// </summary>
        public NSView CreateView()
        {
            return view;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }
    }
}

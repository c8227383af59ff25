/*
 * Hands an event handler the browser, frame and target URL given to the constructor; private
 * setters keep them fixed after construction.
 */
using System;

namespace Xilium.CefGlue.WindowsForms
{
    public class NewWindowEventArgs : EventArgs
    {
        public CefBrowser Browser { get; private set; }
        public CefFrame Frame { get; private set; }
        public string TargetUrl { get; private set; }

        public NewWindowEventArgs(CefBrowser browser, CefFrame frame, string targetUrl)
        {
            Browser = browser;
            Frame = frame;
            TargetUrl = targetUrl;
        }
    }
}

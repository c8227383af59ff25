/*
 * When CEF reports that the browser got focus, gives keyboard focus back to the browser host, but
 * only for a valid browser with a document and at most once every three seconds.
 */
using System;

namespace Xilium.CefGlue.WindowsForms
{
    public class CefWebFocusHandler : CefFocusHandler
    {
        /// <summary>
        /// Holds the time of the last SetFocus and starts at construction, so focus events in the
        /// first three seconds are ignored.
        /// </summary>
        DateTime dateTime = DateTime.Now;
        protected override void OnGotFocus(CefBrowser browser)
        {
            if (browser == null || !browser.IsValid || !browser.HasDocument)
            {
                return;
            }
            CefBrowserHost host = null;
            try
            {
                host = browser.GetHost();
                if (host != null)
                {
                    // If only 2.5 seconds have passed, it returns without focusing and the
                    // timestamp is left unchanged.
                    TimeSpan timeSpan = DateTime.Now.Subtract(dateTime);
                    if (timeSpan.TotalSeconds < 3)
                    {
                        return;
                    }
                    host.SetFocus(true);
                    dateTime = DateTime.Now;
                }
            }
            finally
            {
                // The host from GetHost is disposed on every path, including the early return.
                if (host != null)
                {
                    host.Dispose();
                    host = null;
                }
            }
        }
    }
}

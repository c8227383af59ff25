/*
 * Hands a handler a browser and its icon URL array; only the constructor sets either property.
 */
using System;

namespace Xilium.CefGlue.WindowsForms
{
public class FaviconUrlEventArgs : EventArgs
{
    public FaviconUrlEventArgs(CefBrowser browser, string[] iconUrls)
    {
        Browser = browser;
        Icon = iconUrls;
    }
    
    public string[] Icon{ get; private set;}
    public CefBrowser Browser{ get; private set;}
}
}

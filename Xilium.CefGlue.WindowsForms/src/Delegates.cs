/*
 * Declares delegate types: one reports a browser's fullscreen state, and one returns a bool for a
 * URL.
 */
namespace Xilium.CefGlue.WindowsForms
{
    public delegate void FullscreenModeChange(CefBrowser browser, bool fullscreen);
    public delegate bool MapTouchToMouse(string url);
}

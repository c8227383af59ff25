/*
 * Forwards every CEF key event to the owning browser control on its UI thread as KeyEventArgs
 * built from the Windows key code, and reports each event as handled.
 */
using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms
{
    sealed class CefWebKeyboardHandler : CefKeyboardHandler
    {
        readonly CefWebBrowser _core;

        public CefWebKeyboardHandler(CefWebBrowser core)
        {
            _core = core;
        }

        protected override bool OnKeyEvent(CefBrowser browser, CefKeyEvent keyEvent, System.IntPtr osEvent)
        {
            _core.InvokeIfRequired(() => _core.OnKeyboardEvent(new KeyEventArgs((Keys)keyEvent.WindowsKeyCode)));
            return true;
        }
    }
}

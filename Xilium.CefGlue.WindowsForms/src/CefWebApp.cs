using System.Windows.Forms;
using Xilium.CefGlue;

namespace Xilium.CefGlue.WindowsForms
{
    public class CefWebApp : CefApp
    {
        /// <summary>When set, F12 in a browser that uses KeyboardHandler opens the developer tools.</summary>
        public static bool EnableShowDevTools { get; set; }

        private CefWebRenderProcessHandler _renderProcessHandler = new CefWebRenderProcessHandler();

        protected override CefRenderProcessHandler GetRenderProcessHandler()
        {
            return _renderProcessHandler;
        }
    }
}

using System.Windows.Forms;
using Xilium.CefGlue;

namespace Xilium.CefGlue.WindowsForms
{
    public class CefWebApp : CefApp
    {
        private CefWebRenderProcessHandler _renderProcessHandler = new CefWebRenderProcessHandler();

        protected override CefRenderProcessHandler GetRenderProcessHandler()
        {
            return _renderProcessHandler;
        }
    }
}

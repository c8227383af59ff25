/*
 * A CefClient subclass that overrides nothing, so every handler keeps the base defaults.
 */
using Xilium.CefGlue;
using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms
{
    internal class DevToolsClient : CefClient
    {
    }
}

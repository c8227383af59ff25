/*
 * Runs in the render process: builds the JavaScript extension for registered objects once WebKit
 * starts, and adds a global preview function to each new V8 context.
 */
using Xilium.CefGlue;

namespace Xilium.CefGlue.WindowsForms
{
    sealed class CefWebRenderProcessHandler : CefRenderProcessHandler
    {
        protected override void OnWebKitInitialized()
        {
            JsObjectHelper.RegisterExtension();
        }

        protected override void OnContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
            CefWebV8Handler handler = new CefWebV8Handler(browser);
            // Page script can't delete, enumerate or reassign the function.
            CefV8PropertyAttribute attribute = CefV8PropertyAttribute.DontDelete | CefV8PropertyAttribute.DontEnum | CefV8PropertyAttribute.ReadOnly;
            CefV8Value func = CefV8Value.CreateFunction("preview", handler);
            context.GetGlobal().SetValue("preview", func, attribute);
        }
    }
}

/*
 * Passes each V8 native function call straight to JsObjectHelper.Execute, which finds the target
 * object and member from the function name.
 */
using Xilium.CefGlue;

namespace Xilium.CefGlue.WindowsForms
{
    sealed class CefV8JsObjectHandler : CefV8Handler
    {
        protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            return JsObjectHelper.Execute(name, obj, arguments, out returnValue, out exception);
        }
    }
}

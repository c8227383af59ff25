/*
 * Exposes a WebKit script object's properties to the V8 value layer. Reads go through
 * CefUtility.ValueForKey and are wrapped as V8 values; writes convert the V8 value back to an
 * NSObject and set it by key. Any exception becomes its text in exception and a false result.
 */
using System;
using Foundation;
using WebKit;

namespace Xilium.CefGlue
{
    internal class CefV8WebScriptObjectAccessor : CefV8Accessor
    {
        internal WebScriptObject webScriptObject;

        internal CefV8WebScriptObjectAccessor(WebScriptObject webScriptObject)
        {
            this.webScriptObject = webScriptObject;
        }

        protected override bool Get(string name, CefV8Value obj, out CefV8Value returnValue, out string exception)
        {
            try
            {
                var value = CefUtility.ValueForKey(webScriptObject, name);
                returnValue = CefV8Value.FromNSObject(webScriptObject, value);
                // The key is recorded as functionName on the result, which JSStub.RemoveWrapper
                // uses as its dictionary key.
                returnValue.functionName = name;
                exception = null;
                return true;
            }
            catch (Exception ex)
            {
                exception = ex.ToString();
            }
            // On failure returnValue is an undefined value rather than null, so callers can still
            // use it.
            returnValue = CefV8Value.CreateUndefined();
            return false;
        }

        protected override bool Set(string name, CefV8Value obj, CefV8Value value, out string exception)
        {
            try
            {
                webScriptObject.SetValueForKey(value.ToNSObject(), new NSString(name));
                exception = null;
                return true;
            }
            catch (Exception ex)
            {
                exception = ex.ToString();
            }
            return false;
        }

        public override string ToString()
        {
            return string.Format("[CefV8WebScriptObjectAccessor objType={0}]", webScriptObject.GetType().Name);
        }
    }
}

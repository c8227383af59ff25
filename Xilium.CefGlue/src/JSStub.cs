/*
 * Bridges V8 functions into a WebKit page. For each function it injects a JavaScript wrapper on
 * the window that calls this object's execute method with the function name, the caller's this and
 * its arguments. execute looks the name up in functions, converts the arguments through
 * CefV8Value.FromNSObject and runs the function's V8 handler. Initialize fills the dictionary from
 * the global V8 object and adds helper functions; AddWrapper and RemoveWrapper then change the
 * page and the dictionary one function at a time. The wrappers reach this object through the
 * script name held in name, which must refer to this stub in the page.
 */
using System;
using System.Collections.Generic;
using Foundation;
using WebKit;
using MacApi;
using System.Text;
using ObjCRuntime;

namespace Xilium.CefGlue
{
    internal class JSStub : NSObject
    {
        const string WrapperSelector = "execute:obj:args:";
        private CefFrame frame;
        private string name;
        /// <summary>
        /// Maps wrapper names to V8 functions; a name added twice keeps the latest value.
        /// </summary>
        private Dictionary<string, CefV8Value> functions;

        static readonly NSString lengthKey = new NSString("length");

        internal JSStub(CefFrame frame, string name)
        {
            this.frame = frame;
            this.name = name;
        }

        internal void Initialize(WebScriptObject windowObject)
        {
            // A local dictionary is filled and only then assigned, replacing any earlier one in
            // one step.
            var functions = new Dictionary<string, CefV8Value>();
            var code = new StringBuilder();
            var global = frame.V8Context.GetGlobal();
            foreach (var key in global.GetKeys())
            {
                var value = global.GetValue(key);
                if (value.IsFunction)
                {
                    functions[key] = value;
                    AddWrapper(code, value);
                }
            }
            this.functions = functions;
            windowObject.EvaluateWebScript(code.ToString());
            // Defines isArray, isObject and dictionaryKeys on the window; dictionaryKeys lists
            // only own keys, so for {a:1} it returns ['a'] and skips inherited ones.
            windowObject.EvaluateWebScript("this.isArray = function(o) { return o.constructor == Array; };");
            windowObject.EvaluateWebScript("this.isObject = function(o) { return o.constructor == Object; };");
            windowObject.EvaluateWebScript("this.dictionaryKeys = function(o) { var a = []; for (var key in o) { if (!o.hasOwnProperty(key)) { continue; } a.push(key); } return a; }");
        }

        internal void AddWrapper(CefV8Value value)
        {
            if (value.IsFunction)
            {
                if (functions == null)
                {
                    functions = new Dictionary<string, CefV8Value>();
                }
                var code = new StringBuilder();
                var str = value.GetFunctionName();
                functions[str] = value;
                AddWrapper(code, value);
                frame.frame.WindowObject.EvaluateWebScript(code.ToString());
            }
        }

        internal void AddWrapper(StringBuilder code, CefV8Value value)
        {
            String x = value.GetFunctionName();
            // For a function named f on a stub named s, this appends: this.f = function(args) {
            // s.execute('f',this,arguments); }; The wrapper itself returns nothing to its caller.
            code.AppendFormat("this.{0} = function(args) {{ {1}.execute('{0}',this,arguments); }}; ", x, this.name);
        }

        internal void RemoveWrapper(CefV8Value value)
        {
            if (value.IsFunction)
            {
                if (functions != null)
                {
                    functions.Remove(value.functionName);
                }
                string code = "delete this." + value.GetFunctionName() + "; ";
                frame.frame.WindowObject.EvaluateWebScript(code.ToString());
            }
        }

        /// <summary>
        /// Lets WebKit expose execute:obj:args: to scripts under the name execute; any other
        /// selector gets no script name.
        /// </summary>
        [Export("webScriptNameForSelector:")]
        static string webScriptNameForSelector(Selector sel)
        {
            switch (sel.Name)
            {
                case JSStub.WrapperSelector: return "execute";
            }
            return null;
        }

        /// <summary>
        /// Every selector except execute:obj:args: is hidden from scripts, so execute is the only
        /// method a page can call on the stub.
        /// </summary>
        [Export("isSelectorExcludedFromWebScript:")]
        static bool isSelectorExcludedFromWebScript(Selector sel)
        {
            switch (sel.Name)
            {
                case JSStub.WrapperSelector: return false;
            }
            return true;
        }

        [Export(JSStub.WrapperSelector)]
        public void execute(NSString function, NSObject obj, WebScriptObject argv)
        {
            // A null or unknown name does nothing, and since the method is void the page never
            // receives the handler's result.
            String str = function != null ? function.ToString() : null;
            if (str != null)
            {
                CefV8Value value;
                if (functions.TryGetValue(str, out value))
                {
                    CefV8Handler handler = value.GetFunctionHandler();
                    // argv is the wrapper's arguments object, and its length key gives the count:
                    // f(1,'x') yields 2 converted values, and a missing length gives none.
                    var length = argv.ValueForKey(lengthKey) as NSNumber;
                    var len = length != null ? length.Int32Value : 0;
                    var args = new CefV8Value[len];
                    WebScriptObject windowObject = frame.frame.WindowObject;
                    for (int i = 0; i < len; i++)
                    {
                        args[i] = CefV8Value.FromNSObject(windowObject, argv.WebScriptValueAtIndex(i));
                    }
                    var self = CefV8Value.FromNSObject(windowObject, obj);
                    string error;
                    CefV8Value result;
                    handler.execute(str, self, args, out result, out error);
                }
            }
        }
    }
}

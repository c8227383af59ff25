/*
 * Exposes .NET objects to page JavaScript. Objects registered by name are turned by reflection
 * into one V8 extension script. In it each public property becomes a getter/setter and each public
 * method a function, all calling native functions named object$Member. Execute receives those
 * calls, finds the object in the same registry, converts the V8 arguments and invokes the property
 * or method. Registration must finish before RegisterExtension runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xilium.CefGlue;

namespace Xilium.CefGlue.WindowsForms
{
    public sealed class JsObjectHelper
    {
        /// <summary>
        /// Shared by RegisterExtension and Execute; keys become JavaScript global names and the
        /// text before '$' in native function names.
        /// </summary>
        internal static readonly Dictionary<string, object> _jsObjects = new Dictionary<string, object>();

        public static void RegisterJsObject(string name, object obj)
        {
            // A repeated name keeps the first object; later ones are ignored.
            if (!_jsObjects.ContainsKey(name))
            {
                _jsObjects.Add(name, obj);
            }
        }

        public static bool RegisterExtension()
        {
            StringBuilder jsObject = new StringBuilder();
            foreach (var kvp in _jsObjects)
            {
                string objName = kvp.Key;
                jsObject.AppendLine("var " + objName + ";");
                // Declares the global and makes it an empty object unless a value already exists.
                jsObject.AppendLine("if(!" + objName + ") " + objName + "={};");
                jsObject.AppendLine("(function(){");
                object obj = kvp.Value;

                foreach (var proInfo in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    // Only the first letter is lowered: "UserName" becomes "userName", while the
                    // native function keeps "UserName".
                    var name = proInfo.Name.Substring(0, 1).ToLower() + proInfo.Name.Remove(0, 1);
                    if (proInfo.CanRead)
                    {
                        //定义一个GetXXX方法，并定义成XXX属性
                        jsObject.AppendFormat(@"
                    {0}.__defineGetter__('{2}', function(){{
                        native function {0}${1}();
                        return {0}${1}();
                    }});", objName, proInfo.Name, name);
                    }
                    if (proInfo.CanWrite)
                    {
                        //定义一个SetXXX方法，并定义为XXX属性
                        jsObject.AppendFormat(@"
                    {0}.__defineSetter__('{2}', function(value){{
                        native function {0}${1}();
                        {0}${1}(value);
                    }});", objName, proInfo.Name, name);
                    }
                }

                foreach (var methodInfo in obj.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                {
                    // Property accessors are skipped because the loop above covers them; inherited
                    // public methods such as ToString are still included.
                    if (methodInfo.Name.StartsWith("get_") || methodInfo.Name.StartsWith("set_"))
                    {
                        continue;
                    }
                    var name = methodInfo.Name.Substring(0, 1).ToLower() + methodInfo.Name.Remove(0, 1);
                    string args = "";
                    int paramCount = methodInfo.GetParameters().Length;
                    // Builds placeholder names: three parameters give "arg1,arg2,arg3", and none
                    // gives an empty list.
                    for (int i = 1; i <= paramCount; i++)
                    {
                        args += (i > 1 ? "," : "") + string.Format("arg{0}", i);
                    }
                    jsObject.AppendFormat(@"
                    {0}.{2} = function({3}){{
                        native function {0}${1}();
                        return {0}${1}({3});
                    }};", objName, methodInfo.Name, name, args);
                }
                jsObject.Append(@"
                }());");
            }
            // With no registered objects, nothing is registered and false is returned.
            if (jsObject.Length > 0)
            {
                Console.WriteLine(jsObject.ToString());
                // CefV8JsObjectHandler answers every native function the script declares.
                return CefRuntime.RegisterExtension("v8/jsExtensions", jsObject.ToString(), new CefV8JsObjectHandler());
            }
            return false;
        }

        internal static bool Execute(string name, CefV8Value value, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            // Native functions are named object$Member, so each call reaches its own object.
            string member = name.Substring(name.LastIndexOf('$') + 1);
            // Uppercases the member's first letter; e.g. "app$GetUser" gives member "GetUser" and
            // object key "app", the text before the last '$'.
            string methodName = member.Substring(0, 1).ToUpper() + member.Remove(0, 1);
            object obj = _jsObjects[name.Remove(name.LastIndexOf('$'))];
            List<object> args = new List<object>(arguments.Length);
            foreach (var cefV8 in arguments)
            {
                // Ints are tested before doubles, so 3 arrives as int and 3.5 as double; arrays,
                // objects, null and undefined become null.
                if (cefV8.IsInt)
                {
                    args.Add(cefV8.GetIntValue());
                }
                else if (cefV8.IsString)
                {
                    args.Add(cefV8.GetStringValue());
                }
                else if (cefV8.IsDate)
                {
                    args.Add(cefV8.GetDateValue());
                }
                else if (cefV8.IsDouble)
                {
                    args.Add(cefV8.GetDoubleValue());
                }
                else if (cefV8.IsBool)
                {
                    args.Add(cefV8.GetBoolValue());
                }
                else
                {
                    args.Add(null);
                }
            }
            // A property's getter is called with no argument and its setter with the value.
            var property = obj.GetType().GetProperty(methodName);
            object retObj = null;
            // With no property of that name, the call goes to the public method found by that
            // name, with the converted arguments.
            if (property == null) retObj = obj.GetType().GetMethod(methodName).Invoke(obj, args.ToArray());
            else if (args.Count == 0) retObj = property.GetValue(obj, null);
            else property.SetValue(obj, args[0], null);
            // Results return as strings via ToString, so a returned 5 reaches script as "5"; a
            // null result becomes CreateString(null), and exception is always null here.
            returnValue = CefV8Value.CreateString(retObj == null ? null : retObj.ToString());
            exception = null;
            return true;
        }
    }
}

// Stand-in for the engine's script values (see CefRuntime.cs): a value keeps what it holds, an
// object keeps its properties, and a function calls its native handler.
using System;
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    [Flags]
    public enum CefV8PropertyAttribute
    {
        None = 0,
        ReadOnly = 1,
        DontEnum = 2,
        DontDelete = 4,
    }

    public abstract class CefV8Handler
    {
        protected abstract bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception);

        internal bool Call(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            return Execute(name, obj, arguments, out returnValue, out exception);
        }
    }

    public sealed class CefV8Context
    {
        private readonly CefV8Value _global = CefV8Value.CreateObject();

        public CefV8Value GetGlobal() { return _global; }
    }

    public sealed class CefV8Value
    {
        private enum Kind { Undefined, Null, Bool, Int, Double, Date, String, Object, Function }

        private readonly Kind _kind;
        private readonly object _value;
        private readonly CefV8Handler _handler;
        private readonly Dictionary<string, CefV8Value> _properties;

        private CefV8Value(Kind kind, object value, CefV8Handler handler = null)
        {
            _kind = kind;
            _value = value;
            _handler = handler;
            if (kind == Kind.Object || kind == Kind.Function) _properties = new Dictionary<string, CefV8Value>();
        }

        public static CefV8Value CreateUndefined() { return new CefV8Value(Kind.Undefined, null); }
        public static CefV8Value CreateNull() { return new CefV8Value(Kind.Null, null); }
        public static CefV8Value CreateBool(bool value) { return new CefV8Value(Kind.Bool, value); }
        public static CefV8Value CreateInt(int value) { return new CefV8Value(Kind.Int, value); }
        public static CefV8Value CreateDouble(double value) { return new CefV8Value(Kind.Double, value); }
        public static CefV8Value CreateString(string value) { return new CefV8Value(Kind.String, value); }
        public static CefV8Value CreateObject() { return new CefV8Value(Kind.Object, null); }
        public static CefV8Value CreateFunction(string name, CefV8Handler handler) { return new CefV8Value(Kind.Function, name, handler); }

        public bool IsBool { get { return _kind == Kind.Bool; } }
        public bool IsInt { get { return _kind == Kind.Int; } }
        // As in a script engine, an integer is a double too.
        public bool IsDouble { get { return _kind == Kind.Double || _kind == Kind.Int; } }
        public bool IsDate { get { return _kind == Kind.Date; } }
        public bool IsString { get { return _kind == Kind.String; } }
        public bool IsFunction { get { return _kind == Kind.Function; } }

        public bool GetBoolValue() { return _kind == Kind.Bool && (bool)_value; }
        public int GetIntValue() { return _kind == Kind.Int ? (int)_value : 0; }
        public double GetDoubleValue() { return _kind == Kind.Int ? (int)_value : _kind == Kind.Double ? (double)_value : 0; }
        public DateTime GetDateValue() { return _kind == Kind.Date ? (DateTime)_value : default(DateTime); }
        public string GetStringValue() { return _kind == Kind.String || _kind == Kind.Function ? (string)_value : null; }

        public bool SetValue(string key, CefV8Value value, CefV8PropertyAttribute attribute)
        {
            if (_properties == null) return false;
            _properties[key] = value;
            return true;
        }

        public CefV8Value GetValue(string key)
        {
            CefV8Value value;
            return _properties != null && _properties.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Calls the function's native handler under its name. Returns the handler's value when it
        /// handled the call, and null when it did not or when it reported an exception.
        /// </summary>
        public CefV8Value ExecuteFunction(CefV8Value obj, CefV8Value[] arguments)
        {
            if (_kind != Kind.Function || _handler == null) return null;
            CefV8Value returnValue;
            string exception;
            var handled = _handler.Call((string)_value, obj, arguments, out returnValue, out exception);
            return handled && exception == null ? returnValue : null;
        }
    }
}

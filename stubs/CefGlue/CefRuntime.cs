// Stand-in for the native embedded-browser engine (the runtime behind the Cef* types).
// It renders nothing. It keeps the state the project reads back (registered extensions and
// scheme handler factories, the started app) and runs the calls a page would make into them.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Xilium.CefGlue
{
    public abstract class CefApp
    {
        protected virtual CefRenderProcessHandler GetRenderProcessHandler() { return null; }

        internal CefRenderProcessHandler RenderProcessHandler { get { return GetRenderProcessHandler(); } }
    }

    public abstract class CefRenderProcessHandler
    {
        protected virtual void OnWebKitInitialized() { }

        protected virtual void OnContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context) { }

        internal void WebKitInitialized() { OnWebKitInitialized(); }

        internal void ContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context) { OnContextCreated(browser, frame, context); }
    }

    public abstract class CefTask
    {
        protected abstract void Execute();
    }

    public static class CefRuntime
    {
        // A member of a registered extension's script, such as "PeltaLinWindow.Close", that
        // forwards to a native function: the native function's name and the handler behind it.
        private static readonly Dictionary<string, KeyValuePair<string, CefV8Handler>> _extensionFunctions = new Dictionary<string, KeyValuePair<string, CefV8Handler>>();
        private static readonly Dictionary<string, CefSchemeHandlerFactory> _schemeFactories = new Dictionary<string, CefSchemeHandlerFactory>(StringComparer.OrdinalIgnoreCase);
        // A property's getter is kept under "path.name", its setter under "path.name=".
        private static readonly Regex NativeMember = new Regex(@"(?<path>[A-Za-z_$][\w$.]*)(?:\s*=\s*|\.__define(?<accessor>[GS])etter__\('(?<name>\w+)',\s*)function\s*\([^)]*\)\s*\{\s*native function (?<native>[\w$]+)\s*\(");

        internal static CefApp App { get; private set; }

        /// <summary>Starts the engine with the host's app; the render process initialises WebKit at once.</summary>
        public static void Initialize(CefApp application)
        {
            App = application;
            var handler = application == null ? null : application.RenderProcessHandler;
            if (handler != null) handler.WebKitInitialized();
        }

        public static bool RegisterExtension(string extensionName, string javascriptCode, CefV8Handler handler)
        {
            if (string.IsNullOrEmpty(extensionName) || javascriptCode == null) return false;
            foreach (Match m in NativeMember.Matches(javascriptCode))
            {
                var path = m.Groups["path"].Value + (m.Groups["name"].Success ? "." + m.Groups["name"].Value : "") + (m.Groups["accessor"].Value == "S" ? "=" : "");
                _extensionFunctions[path] = new KeyValuePair<string, CefV8Handler>(m.Groups["native"].Value, handler);
            }
            return true;
        }

        public static bool RegisterSchemeHandlerFactory(string schemeName, string domainName, CefSchemeHandlerFactory factory)
        {
            _schemeFactories[schemeName] = factory;
            return true;
        }

        /// <summary>Runs a request for a URL of a registered scheme through the handler its factory creates.</summary>
        public static CefResponse ServeRequest(CefBrowser browser, CefRequest request)
        {
            var scheme = new Uri(request.Url).Scheme;
            CefSchemeHandlerFactory factory;
            if (!_schemeFactories.TryGetValue(scheme, out factory)) return null;
            var handler = factory.CreateHandler(browser, browser == null ? null : browser.GetMainFrame(), scheme, request);
            return handler == null ? null : handler.Serve(request);
        }

        private static readonly Regex Property = new Regex(@"^\s*(?<path>[A-Za-z_$][\w$.]*)\s*(?:=\s*(?<args>.+?))?\s*;?\s*$", RegexOptions.Singleline);
        private static readonly Regex Call = new Regex(@"^\s*(?<callee>[A-Za-z_$][\w$.]*)\s*\((?<args>.*)\)\s*;?\s*$", RegexOptions.Singleline);
        private static readonly Regex Argument = new Regex(@"\s*(?:'(?<s>[^']*)'|""(?<s>[^""]*)""|(?<v>[^,]+))\s*(?:,|$)");

        /// <summary>
        /// Runs a script that is a single call, such as "PeltaLinWindow.Close()" or "preview()",
        /// or a read or an assignment of a registered property, such as "obj.name = 'a'", against
        /// the registered extensions and the frame's global object. Literal arguments (strings,
        /// numbers, true/false/null) are passed on. Returns null where nothing answers.
        /// </summary>
        internal static CefV8Value Run(string code, CefV8Context context)
        {
            var native = default(KeyValuePair<string, CefV8Handler>);
            var m = Call.Match(code ?? "");
            var property = Property.Match(code ?? "");
            var isProperty = !m.Success && property.Success && _extensionFunctions.TryGetValue(property.Groups["path"].Value + (property.Groups["args"].Success ? "=" : ""), out native);
            if (isProperty) m = property;
            else if (!m.Success) return null;
            var args = new List<CefV8Value>();
            foreach (Match a in Argument.Matches(m.Groups["args"].Value))
            {
                if (a.Length == 0) break;
                args.Add(a.Groups["s"].Success ? CefV8Value.CreateString(a.Groups["s"].Value) : Literal(a.Groups["v"].Value.Trim()));
            }
            var callee = m.Groups["callee"].Value;
            if (isProperty || _extensionFunctions.TryGetValue(callee, out native))
            {
                return CefV8Value.CreateFunction(native.Key, native.Value).ExecuteFunction(null, args.ToArray());
            }
            CefV8Value target = context == null ? null : context.GetGlobal();
            foreach (var part in callee.Split('.'))
            {
                target = target == null ? null : target.GetValue(part);
            }
            return target != null && target.IsFunction ? target.ExecuteFunction(null, args.ToArray()) : null;
        }

        private static CefV8Value Literal(string text)
        {
            int i; double d;
            if (text == "true" || text == "false") return CefV8Value.CreateBool(text == "true");
            if (text == "null") return CefV8Value.CreateNull();
            if (int.TryParse(text, out i)) return CefV8Value.CreateInt(i);
            if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) return CefV8Value.CreateDouble(d);
            return CefV8Value.CreateUndefined();
        }
    }
}

/*
 * Maps the extension's CloseWindow native call to a static host callback, and answers every call,
 * matched or not, with an empty string and no exception.
 */
using System;

namespace Xilium.CefGlue
{
    public class PeltaLinCefV8Handler : CefV8Handler 
    {
        /// <summary>
        /// Static, so one callback serves every handler instance; while null, CloseWindow calls do
        /// nothing.
        /// </summary>
        public static Action CloseWindow { get; set; } 

        protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            var result = string.Empty;

            if (name == "CloseWindow")
            {
                CloseWindow?.Invoke();
            }
            returnValue = CefV8Value.CreateString(result);
            exception = null;
           
            return true;
        }
    }
}

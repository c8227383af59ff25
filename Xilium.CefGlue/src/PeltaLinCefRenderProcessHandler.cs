namespace Xilium.CefGlue
{
    public class PeltaLinCefRenderProcessHandler : CefRenderProcessHandler 
    {
        protected override void OnWebKitInitialized()
        {
            PeltaLinCefV8Handler peltaLinV8Handler = new PeltaLinCefV8Handler();

            var code = @"function PeltaLinWindow() { }
if (!PeltaLinWindow) PeltaLinWindow = {};
 (function() {
        PeltaLinWindow.Close = function() {

            native function CloseWindow();

            return CloseWindow();

        };
    })();";

            // Each native function declared in the script reaches this handler's Execute under
            // that name. Registering during WebKit initialization makes PeltaLinWindow.Close
            // available before page scripts run.
            CefRuntime.RegisterExtension("PeltaLinExtensionName", code, peltaLinV8Handler);
            base.OnWebKitInitialized();
        }
    }
}

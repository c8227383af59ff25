// Stand-in for the engine's permission requests (see CefRuntime.cs); CefBrowserHost raises them.
using System;

namespace Xilium.CefGlue
{
    [Flags]
    public enum CefMediaAccessPermissionTypes
    {
        None = 0,
        DeviceAudioCapture = 1,
        DeviceVideoCapture = 2,
        DesktopAudioCapture = 4,
        DesktopVideoCapture = 8,
    }

    [Flags]
    public enum CefPermissionRequestTypes
    {
        None = 0,
        Camera = 1,
        Geolocation = 2,
        Microphone = 4,
        Notifications = 8,
    }

    public enum CefPermissionRequestResult { Accept, Deny, Dismiss, Ignore }

    /// <summary>
    /// Continue only stores the granted flags in Allowed and Dispose does nothing, as in
    /// CefPermissionPromptCallback below, unlike CefGlue, where Continue hands the choice to CEF
    /// and Dispose releases the native callback.
    /// </summary>
    public sealed class CefMediaAccessCallback : IDisposable
    {
        internal CefMediaAccessPermissionTypes Allowed { get; private set; }

        public void Continue(CefMediaAccessPermissionTypes allowedPermissions) { Allowed = allowedPermissions; }
        public void Dispose() { }
    }

    public sealed class CefPermissionPromptCallback : IDisposable
    {
        internal CefPermissionRequestResult? Result { get; private set; }

        public void Continue(CefPermissionRequestResult result) { Result = result; }
        public void Dispose() { }
    }

    public abstract class CefPermissionHandler
    {
        protected virtual bool OnRequestMediaAccessPermission(CefBrowser browser, CefFrame frame, string requestingOrigin, CefMediaAccessPermissionTypes requestedPermissions, CefMediaAccessCallback callback) { return false; }

        protected virtual bool OnShowPermissionPrompt(CefBrowser browser, ulong promptId, string requestingOrigin, CefPermissionRequestTypes requestedPermissions, CefPermissionPromptCallback callback) { return false; }

        protected virtual void OnDismissPermissionPrompt(CefBrowser browser, ulong promptId, CefPermissionRequestResult result) { }

        internal bool RequestMediaAccessPermission(CefBrowser browser, CefFrame frame, string requestingOrigin, CefMediaAccessPermissionTypes requestedPermissions, CefMediaAccessCallback callback)
        {
            return OnRequestMediaAccessPermission(browser, frame, requestingOrigin, requestedPermissions, callback);
        }

        internal bool ShowPermissionPrompt(CefBrowser browser, ulong promptId, string requestingOrigin, CefPermissionRequestTypes requestedPermissions, CefPermissionPromptCallback callback)
        {
            return OnShowPermissionPrompt(browser, promptId, requestingOrigin, requestedPermissions, callback);
        }

        internal void DismissPermissionPrompt(CefBrowser browser, ulong promptId, CefPermissionRequestResult result) { OnDismissPermissionPrompt(browser, promptId, result); }
    }
}

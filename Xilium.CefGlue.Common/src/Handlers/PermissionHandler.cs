/*
 * Exposes the protected permission callbacks to code in the same assembly, so the library's own
 * dispatch can call them. Subclasses override the On methods to answer media access requests and
 * permission prompts. Each Handle method passes its arguments unchanged and returns the override's
 * result.
 */
using Xilium.CefGlue;

namespace Xilium.CefGlue.Common.Handlers;
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

public class PermissionHandler : CefPermissionHandler
{
    internal bool HandleRequestMediaAccessPermission(CefBrowser browser, CefFrame frame, string requestingOrigin, CefMediaAccessPermissionTypes requestedPermissions, CefMediaAccessCallback callback) => OnRequestMediaAccessPermission(browser, frame, requestingOrigin, requestedPermissions, callback);

    internal bool HandleShowPermissionPrompt(CefBrowser browser, ulong promptId, string requestingOrigin, CefPermissionRequestTypes requestedPermissions, CefPermissionPromptCallback callback) => OnShowPermissionPrompt(browser, promptId, requestingOrigin, requestedPermissions, callback);

    /// <summary>
    /// Returns nothing; it only reports that the prompt with this promptId was closed, with its
    /// result.
    /// </summary>
    internal void HandleDismissPermissionPrompt(CefBrowser browser, ulong promptId, CefPermissionRequestResult result) => OnDismissPermissionPrompt(browser, promptId, result);

#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
}

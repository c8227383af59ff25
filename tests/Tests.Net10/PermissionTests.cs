/*
 * Checks that permission requests sent through a browser host reach the overrides of a
 * PermissionHandler subclass. A media request is narrowed to video capture, a permission prompt is
 * denied, and the dismissal that follows records that same result. The handler is given to the
 * browser through a client whose GetPermissionHandler returns it.
 */
using Xilium.CefGlue;
using Xilium.CefGlue.Common.Handlers;
using Xunit;

namespace Tests
{
    public class PermissionTests
    {
        sealed class VideoOnly : PermissionHandler
        {
            public CefPermissionRequestResult? Dismissed;

            protected override bool OnRequestMediaAccessPermission(CefBrowser browser, CefFrame frame, string requestingOrigin, CefMediaAccessPermissionTypes requestedPermissions, CefMediaAccessCallback callback)
            {
                // The mask keeps only the video bit, so audio plus video is granted as video
                // alone, and a request without video is granted nothing.
                callback.Continue(requestedPermissions & CefMediaAccessPermissionTypes.DeviceVideoCapture);
                return true;
            }

            protected override bool OnShowPermissionPrompt(CefBrowser browser, ulong promptId, string requestingOrigin, CefPermissionRequestTypes requestedPermissions, CefPermissionPromptCallback callback)
            {
                callback.Continue(CefPermissionRequestResult.Deny);
                return true;
            }

            /// <summary>
            /// Keeps the result so the test can check that the answer given in
            /// OnShowPermissionPrompt is also passed on to the dismissal.
            /// </summary>
            protected override void OnDismissPermissionPrompt(CefBrowser browser, ulong promptId, CefPermissionRequestResult result) => Dismissed = result;
        }

        sealed class Client(CefPermissionHandler handler) : CefClient
        {
            protected override CefPermissionHandler GetPermissionHandler() => handler;
        }

        [Fact]
        public void RequestsReachTheOverriddenHandlers()
        {
            var handler = new VideoOnly();
            var host = CefBrowserHost.CreateBrowserSync(CefWindowInfo.Create(), new Client(handler), new CefBrowserSettings(), "http://site/").GetHost();

            var allowed = host.RequestMediaAccessPermission("http://site", CefMediaAccessPermissionTypes.DeviceAudioCapture | CefMediaAccessPermissionTypes.DeviceVideoCapture);
            Assert.Equal(CefMediaAccessPermissionTypes.DeviceVideoCapture, allowed);

            Assert.Equal(CefPermissionRequestResult.Deny, host.ShowPermissionPrompt(7, "http://site", CefPermissionRequestTypes.Geolocation));
            Assert.Equal(CefPermissionRequestResult.Deny, handler.Dismissed);
        }
    }
}

/*
 * Checks that a page script calling PeltaLinWindow.Close() reaches the render-process handler
 * registered by the app and runs the CloseWindow delegate exactly once.
 */
using Xilium.CefGlue;
using Xunit;

namespace Tests
{
    public class PeltaLinTests
    {
        sealed class App : CefApp
        {
            protected override CefRenderProcessHandler GetRenderProcessHandler() { return new PeltaLinCefRenderProcessHandler(); }
        }

        [Fact]
        public void PageCloseCallRunsCloseWindow()
        {
            CefRuntime.Initialize(new App());
            var closed = 0;
            PeltaLinCefV8Handler.CloseWindow = () => closed++;
            var browser = CefBrowserHost.CreateBrowserSync(CefWindowInfo.Create(), null, new CefBrowserSettings(), "http://localhost/");

            browser.GetMainFrame().ExecuteJavaScript("PeltaLinWindow.Close();", "http://localhost/", 0);

            Assert.Equal(1, closed);
        }
    }
}

/*
 * Tests how CefGlue serves pages from asar archives. One test writes an archive beside the test
 * binary and serves it through AsarResourceRequestHandler, checking the body, the MIME type, a 404
 * for a missing file and what AsarStatus reports. The other test checks that AsarSelector chooses
 * the bundled archive even when an update archive and a .sig file sit beside it, and that it
 * throws when unsigned bundles are not allowed or the bundled file is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xilium.CefGlue;
using Xilium.CefGlue.Common.Asar;
using Xunit;

namespace Tests
{
    public class AsarTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own temporary folder.
        /// </summary>
        readonly string _root = Directory.CreateTempSubdirectory("asar").FullName;

        /// <summary>
        /// The package.json version is what AsarStatus.Version is expected to report, and the
        /// nested css path checks that folders inside the archive resolve.
        /// </summary>
        static Dictionary<string, byte[]> Files(string page) => new()
        {
            ["index.html"] = Encoding.UTF8.GetBytes(page),
            ["package.json"] = Encoding.UTF8.GetBytes("{\"version\":\"2.0.1\"}"),
            ["css/deep/site.css"] = Encoding.UTF8.GetBytes("body{}"),
        };

        [Fact]
        public void ServesTheBundledArchiveAndReportsIt()
        {
            // The updates folder under _root is never created in this test, so the bundled archive
            // written here is the one the assertions expect.
            AsarWriter.Write(Path.Combine(AppContext.BaseDirectory, "app.asar"), Files("<p>bundled</p>"));
            var start = "http://app/";
            var handler = new AsarResourceRequestHandler(Path.Combine(_root, "updates"), start, allowUnsignedBundledAsar: true);
            AsarSelection served = null;
            Action<AsarSelection, long> onServed = (s, _) => served = s;
            // AsarStatus is static, so the handler is removed in finally to keep it from firing in
            // other tests.
            AsarStatus.StartUrlServed += onServed;
            try
            {
                var page = handler.Serve(null, null, new CefRequest { Url = start, ResourceType = CefResourceType.MainFrame });
                Assert.Equal(200, page.Status);
                Assert.Equal("<p>bundled</p>", Encoding.UTF8.GetString(page.Body));
                Assert.Equal("true", page.GetHeaderMap()["x-asar"]);
                Assert.Equal(("bundled", "unsigned-bundled", "2.0.1"), (AsarStatus.Source, AsarStatus.Verdict, AsarStatus.Version));
                Assert.Equal("bundled", served.Source);

                var css = handler.Serve(null, null, new CefRequest { Url = start + "css/deep/site.css" });
                Assert.Equal(("text/css", "body{}"), (css.MimeType, Encoding.UTF8.GetString(css.Body)));

                var missing = handler.Serve(null, null, new CefRequest { Url = start + "none.js" });
                Assert.Equal(404, missing.Status);
            }
            finally
            {
                AsarStatus.StartUrlServed -= onServed;
            }
        }

        [Fact]
        public void AnUnsignedArchiveIsServedOnlyAsAnAllowedBundle()
        {
            var updates = Directory.CreateDirectory(Path.Combine(_root, "updates")).FullName;
            AsarWriter.Write(Path.Combine(updates, "app.asar"), Files("update"));
            File.WriteAllText(Path.Combine(updates, "app.asar.sig"), Convert.ToBase64String(new byte[256]));
            var bundled = Path.Combine(_root, "app.asar");
            AsarWriter.Write(bundled, Files("bundled"));

            // Passing the earlier selection back must return the same instance, not a new choice.
            var selection = new AsarSelector(updates, bundled, true).Select(null);
            Assert.Equal("bundled", selection.Source);
            Assert.Same(selection, new AsarSelector(updates, bundled, true).Select(selection));

            var refused = Assert.Throws<InvalidOperationException>(() => new AsarSelector(updates, bundled, false).Select(null));
            Assert.Contains("not signed", refused.Message);
            Assert.Throws<InvalidOperationException>(() => new AsarSelector(updates, Path.Combine(_root, "none.asar"), true).Select(null));
        }
    }
}

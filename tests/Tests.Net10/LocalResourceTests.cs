/*
 * Tests LocalResourceRequestHandler against files in a temporary folder, covering whole files,
 * byte ranges and missing files. It also checks how AppPathFormatter maps an app's paths under the
 * main folder's apps/<name>.
 */
using System.IO;
using System.Text;
using Xilium.CefGlue;
using Xilium.CefGlue.Common.Browser;
using Xunit;

namespace Tests
{
    public class LocalResourceTests
    {
        readonly string _root = Directory.CreateTempSubdirectory("local").FullName;

        /// <summary>
        /// A new handler is built for each call, and the Range header is sent only when a range is
        /// given.
        /// </summary>
        CefResponse Get(string url, string range = null)
        {
            var request = new CefRequest { Url = url };
            if (range != null) request.SetHeaderByName("Range", range, true);
            return new LocalResourceRequestHandler(new FolderFormatter(_root)).Serve(null, null, request);
        }

        [Fact]
        public void ServesAWholeFileWithItsMimeType()
        {
            File.WriteAllText(Path.Combine(_root, "page.html"), "<p>hello</p>");

            var response = Get("http://host/page.html");

            Assert.Equal(200, response.Status);
            Assert.Equal("text/html", response.MimeType);
            // The 12 is the byte count of "<p>hello</p>" (3 + 5 + 4 ASCII bytes).
            Assert.Equal("12", response.GetHeaderMap()["Content-Length"]);
            Assert.Equal("<p>hello</p>", Encoding.UTF8.GetString(response.Body));
        }

        [Fact]
        public void ServesByteRanges()
        {
            File.WriteAllText(Path.Combine(_root, "data.txt"), "0123456789");

            // Ranges include both ends: bytes 2 to 5 of the 10-byte file are the four bytes
            // "2345".
            var closed = Get("http://host/data.txt", "bytes=2-5");
            Assert.Equal(206, closed.Status);
            Assert.Equal("bytes 2-5/10", closed.GetHeaderMap()["Content-Range"]);
            Assert.Equal("bytes", closed.GetHeaderMap()["Accept-Ranges"]);
            Assert.Equal("2345", Encoding.UTF8.GetString(closed.Body));

            // An open range runs to the last byte, index 9, so it gives 7-9.
            var open = Get("http://host/data.txt", "bytes=7-");
            Assert.Equal("bytes 7-9/10", open.GetHeaderMap()["Content-Range"]);
            Assert.Equal("789", Encoding.UTF8.GetString(open.Body));
        }

        [Fact]
        public void MissingFileIsNotFound()
        {
            var response = Get("http://host/none.html");

            Assert.Equal(404, response.Status);
            // Assert.Empty needs a non-null body, so a missing file must give an empty array.
            Assert.Empty(response.Body);
        }

        [Fact]
        public void AppPathFormatterMapsAnAppsPaths()
        {
            var main = new FolderFormatter(_root);
            var app = new AppPathFormatter("shop", main);
            var rooted = Path.Combine(_root, "x.txt");

            // A rooted path is kept as is, while "~~/" points at the main root. "~/", "./" and a
            // bare name all land under apps/shop.
            Assert.Equal(rooted, app.FormatPath(rooted));
            Assert.Equal(main.FormatPath("~/shared.js"), app.FormatPath("~~/shared.js"));
            Assert.Equal(main.FormatPath("~/apps/shop/a.js"), app.FormatPath("~/a.js"));
            Assert.Equal(main.FormatPath("~/apps/shop/a.js"), app.FormatPath("./a.js"));
            Assert.Equal(main.FormatPath("~/apps/shop/a.js"), app.FormatPath("a.js"));
            Assert.Equal("x.txt", app.ToRelativePath(rooted));

            Directory.CreateDirectory(Path.Combine(_root, "apps", "shop"));
            File.WriteAllText(Path.Combine(_root, "apps", "shop", "index.html"), "shop page");
            // A host naming the shop app is served from apps/shop under the main root.
            Assert.Equal("shop page", Encoding.UTF8.GetString(Get("http://shop.local.app.torrevik.re/index.html").Body));
        }
    }
}

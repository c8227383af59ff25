/*
 * Serves a page embedded in the entry assembly for a custom-scheme request. ProcessRequest maps
 * the URL to a manifest resource name and loads it as UTF-8 bytes. GetResponseHeaders then reports
 * 200 or 404 and the length, and ReadResponse copies the bytes out in chunks, tracking pos. Open
 * and Read decline, so CEF takes the ProcessRequest and ReadResponse path.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;

namespace Xilium.CefGlue.WindowsForms
{
    sealed class ChromeRequestResourceHandler : CefResourceHandler
    {
        static int _requestNo;
        byte[] responseData;
        private int pos;

        protected override bool Open(CefRequest request, out bool handleRequest, CefCallback callback)
        {
            callback.Dispose();
            // handleRequest false with a false return makes CEF fall back to ProcessRequest.
            handleRequest = false;
            return false;
        }

        protected override bool ProcessRequest(CefRequest request, CefCallback callback)
        {
            string resourceName;
            // Drops the first nine characters and turns the path into resource notation:
            // "pages/index.html" becomes "pages.index.html", and a trailing slash's dot is cut
            // below.
            string url = request.Url.Remove(0, 9).Replace("/", ".");
            if (url.EndsWith("."))
            {
                url = url.Remove(url.Length - 1);
            }
            Assembly asm = Assembly.GetEntryAssembly();

            // Resources are looked up under the namespace of the entry assembly's first exported
            // type, e.g. "App.pages.index.html".
            resourceName = asm.GetExportedTypes().FirstOrDefault().Namespace + "." + url;
            Stream stream = asm.GetManifestResourceStream(resourceName);

            if (stream != null)
            {
                StreamReader sr = new StreamReader(stream);
                string html = sr.ReadToEnd();
                sr.Close();
                Console.WriteLine(html);
                responseData = Encoding.UTF8.GetBytes(html);
            }
            // Headers are signalled ready even when no resource was found; responseData then stays
            // null and the 404 path follows.
            callback.Continue();

            return true;
        }

        protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
        {
            response.MimeType = "text/html";
            // No embedded page by that name: an empty 404.
            response.Status = responseData == null ? 404 : 200;

            response.StatusText = "OK, hello from handler!";

            NameValueCollection headers = new NameValueCollection(StringComparer.InvariantCultureIgnoreCase);
            headers.Add("Cache-Control", "private");
            response.SetHeaderMap(headers);

            responseLength = responseData == null ? 0 : responseData.Length;

            redirectUrl = null;
        }

        protected override bool Skip(long bytesToSkip, out long bytesSkipped, CefResourceSkipCallback callback)
        {
            bytesSkipped = -2;
            return false;
        }

        protected override bool Read(IntPtr dataOut, int bytesToRead, out int bytesRead, CefResourceReadCallback callback)
        {
            callback.Dispose();
            // bytesRead -1 with a false return makes CEF use ReadResponse instead.
            bytesRead = -1;
            return false;
        }

        protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
        {
            // Returning false ends the body; 10000 bytes read 4096 at a time give 4096, 4096,
            // 1808, then false.
            if (bytesToRead == 0 || responseData == null || pos >= responseData.Length)
            {
                bytesRead = 0;
                return false;
            }
            int bytes = Math.Min(responseData.Length - pos, bytesToRead);
            response.Write(responseData, pos, bytes);
            pos += bytes;
            bytesRead = bytes;
            return true;
        }

        protected override void Cancel()
        {
        }
    }
}

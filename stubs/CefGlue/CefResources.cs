// Stand-in for the engine's resource loading (see CefRuntime.cs). Serve runs a resource
// handler's calls in the engine's order and returns the response with its body.
using System;
using System.Collections.Specialized;
using System.IO;

namespace Xilium.CefGlue
{
    public enum CefErrorCode
    {
        None = 0,
        Failed = -2,
        Aborted = -3,
        InvalidArgument = -4,
        FileNotFound = -6,
        AccessDenied = -10,
    }

    public enum CefResourceType { MainFrame, SubFrame, Stylesheet, Script, Image, FontResource, SubResource, Object, Media, Xhr }

    public class CefCallback : IDisposable
    {
        /// <summary>
        /// Does nothing here and Serve never waits for it, unlike CEF, where a handler that defers
        /// its work resumes the request only when Continue is called.
        /// </summary>
        public void Continue() { }
        public void Dispose() { }
    }

    public sealed class CefResourceSkipCallback : IDisposable
    {
        public void Dispose() { }
    }

    public sealed class CefResourceReadCallback : IDisposable
    {
        public void Dispose() { }
    }

    public sealed class CefRequest
    {
        private readonly NameValueCollection _headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);

        public string Url { get; set; }
        public CefResourceType ResourceType { get; set; }

        public string GetHeaderByName(string name) { return _headers[name]; }

        public void SetHeaderByName(string name, string value, bool overwrite)
        {
            if (overwrite || _headers[name] == null) _headers[name] = value;
        }
    }

    public sealed class CefResponse
    {
        private NameValueCollection _headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);

        public int Status { get; set; }
        public string StatusText { get; set; }
        public string MimeType { get; set; }
        public CefErrorCode Error { get; set; }

        /// <summary>The body the resource handler wrote (stand-in only).</summary>
        public byte[] Body { get; internal set; }

        public NameValueCollection GetHeaderMap() { return new NameValueCollection(_headers); }

        public void SetHeaderMap(NameValueCollection headers) { _headers = new NameValueCollection(headers); }
    }

    public abstract class CefResourceHandler
    {
        protected virtual bool Open(CefRequest request, out bool handleRequest, CefCallback callback)
        {
            handleRequest = false;
            return false;
        }

        protected virtual bool ProcessRequest(CefRequest request, CefCallback callback) { return false; }

        protected abstract void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl);

        protected virtual bool Skip(long bytesToSkip, out long bytesSkipped, CefResourceSkipCallback callback)
        {
            bytesSkipped = -2;
            return false;
        }

        /// <summary>
        /// Serve never calls this overload, unlike CefGlue, where the engine reads the body through
        /// it; here bodies are read only through the Stream overload below or ReadResponse.
        /// </summary>
        protected virtual bool Read(IntPtr dataOut, int bytesToRead, out int bytesRead, CefResourceReadCallback callback)
        {
            bytesRead = -1;
            return false;
        }

        protected virtual bool Read(Stream response, int bytesToRead, out int bytesRead, CefResourceReadCallback callback)
        {
            bytesRead = -1;
            return false;
        }

        protected virtual bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
        {
            bytesRead = 0;
            return false;
        }

        protected virtual bool CanGetCookie(CefCookie cookie) { return true; }
        protected virtual bool CanSetCookie(CefCookie cookie) { return true; }

        protected abstract void Cancel();

        /// <summary>
        /// Runs the request through this handler as the engine does: the request is processed
        /// (ProcessRequest, else Open), the headers are asked for, then the body is read in blocks
        /// (ReadResponse after ProcessRequest, else Read) until the handler ends it or the
        /// announced length is reached. A request that no call takes, or an error set on the
        /// response, ends it with no body.
        /// </summary>
        public CefResponse Serve(CefRequest request)
        {
            const int block = 4096;
            var response = new CefResponse { Body = new byte[0] };
            var legacy = ProcessRequest(request, new CefCallback());
            bool handle = false;
            if (!legacy && !Open(request, out handle, new CefCallback()) && !handle)
            {
                response.Error = CefErrorCode.Aborted;
                Cancel();
                return response;
            }
            long length;
            string redirectUrl;
            // redirectUrl is not used after this call, unlike CEF, which follows a redirect the
            // handler sets.
            GetResponseHeaders(response, out length, out redirectUrl);
            if (response.Error != CefErrorCode.None) return response;
            using (var body = new MemoryStream())
            {
                while (length < 0 || body.Length < length)
                {
                    int read;
                    var more = legacy
                        ? ReadResponse(body, block, out read, new CefCallback())
                        : Read(body, block, out read, new CefResourceReadCallback());
                    if (!more || read <= 0) break;
                }
                response.Body = body.ToArray();
            }
            return response;
        }
    }

    public abstract class CefSchemeHandlerFactory
    {
        protected abstract CefResourceHandler Create(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request);

        internal CefResourceHandler CreateHandler(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request)
        {
            return Create(browser, frame, schemeName, request);
        }
    }

    public abstract class CefCookieAccessFilter
    {
    }

    public abstract class CefResourceRequestHandler
    {
        protected virtual CefCookieAccessFilter GetCookieAccessFilter(CefBrowser browser, CefFrame frame, CefRequest request) { return null; }

        protected virtual CefResourceHandler GetResourceHandler(CefBrowser browser, CefFrame frame, CefRequest request) { return null; }

        /// <summary>Runs a request through the resource handler this handler picks; null where it picks none.</summary>
        public CefResponse Serve(CefBrowser browser, CefFrame frame, CefRequest request)
        {
            var handler = GetResourceHandler(browser, frame, request);
            return handler == null ? null : handler.Serve(request);
        }
    }
}

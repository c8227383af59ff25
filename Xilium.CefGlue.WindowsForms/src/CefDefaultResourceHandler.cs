/*
 * Serves a CEF resource request from a stream held by the handler, with settable MIME type,
 * status, headers and length, or fails it with an error code. ProcessRequest continues at once.
 * GetResponseHeaders then either reports ErrorCode or calls the overridable GetResponse to fill in
 * the response and choose the stream, rewinding that stream when it can seek. ReadResponse copies
 * chunks of the stream until a read returns zero. The stream is disposed only when
 * AutoDisposeStream is set, through Dispose or Cancel.
 */
using System;
using System.Collections.Specialized;
using System.IO;

namespace Xilium.CefGlue.WindowsForms
{
    public class CefDefaultResourceHandler : CefResourceHandler, IDisposable
    {
        public const string DefaultMimeType = "text/html";

        public string MimeType { get; set; }
        public Stream Stream { get; set; }
        public int StatusCode { get; set; }
        public string StatusText { get; set; }
        public long? ResponseLength { get; set; }
        public NameValueCollection Headers { get; private set; }
        public bool AutoDisposeStream { get; set; }
        public CefErrorCode? ErrorCode { get; set; }

        public CefDefaultResourceHandler(string mimeType = DefaultMimeType, Stream stream = null, bool autoDisposeStream = false)
        {
            // Null or empty is rejected, so FromStream with a null mime type throws, while
            // FromFilePath swaps null for the default first.
            if (string.IsNullOrEmpty(mimeType))
            {
                throw new ArgumentNullException("mimeType", "Please provide a valid mimeType");
            }

            // A new handler answers 200 "OK" with an empty but non-null header collection.
            this.StatusCode = 200;
            this.StatusText = "OK";
            this.MimeType = mimeType;
            this.Headers = new NameValueCollection();
            this.Stream = stream;
            this.AutoDisposeStream = autoDisposeStream;
        }

        /// <summary>
        /// This is an override point; whatever stream it returns replaces Stream and is what
        /// ReadResponse later reads.
        /// </summary>
        public virtual Stream GetResponse(CefResponse response, out long responseLength, out string redirectUrl)
        {
            redirectUrl = null;
            // -1 stays when there is neither an explicit ResponseLength nor a seekable stream to
            // measure.
            responseLength = -1;

            var headers = this.Headers;
            if (headers != null)
            {
                response.SetHeaderMap(headers);
            }

            response.MimeType = this.MimeType;
            response.Status = this.StatusCode;
            response.StatusText = this.StatusText;

            // An explicit length wins over the stream's own; with ResponseLength 10 and a 50-byte
            // stream, 10 is reported.
            if (this.ResponseLength.HasValue)
            {
                responseLength = this.ResponseLength.Value;
            }
            else if (this.Stream != null && this.Stream.CanSeek)
            {
                responseLength = this.Stream.Length;
            }

            return this.Stream;
        }

        protected override bool ProcessRequest(CefRequest request, CefCallback callback)
        {
            callback.Continue();
            return true;
        }

        protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
        {
            // With an error set, no headers, MIME type or status are written and no stream is
            // consulted.
            if (this.ErrorCode.HasValue)
            {
                responseLength = 0;
                redirectUrl = null;
                response.Error = this.ErrorCode.Value;
                return;
            }

            this.Stream = GetResponse(response, out responseLength, out redirectUrl);

            // The rewind runs after the length is read, so a stream already read partway is still
            // sent from its start, and Length counts the whole stream.
            if (this.Stream != null && this.Stream.CanSeek)
            {
                this.Stream.Position = 0;
            }
        }

        protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
        {
            // The read finishes synchronously within this call, so the callback is released right
            // away.
            callback.Dispose();

            if (this.Stream == null)
            {
                bytesRead = 0;
                return false;
            }

            // A new buffer sized to bytesToRead is allocated on every call.
            var buffer = new byte[bytesToRead];
            bytesRead = this.Stream.Read(buffer, 0, buffer.Length);

            // A zero-byte read ends the response by returning false.
            if (bytesRead == 0)
            {
                return false;
            }

            response.Write(buffer, 0, bytesRead);

            return bytesRead > 0;
        }

        protected override bool CanGetCookie(CefCookie cookie)
        {
            return true;
        }

        protected override bool CanSetCookie(CefCookie cookie)
        {
            return true;
        }

        /// <summary>
        /// Cancel releases the stream as Dispose does (only when AutoDisposeStream is set), then
        /// drops the reference.
        /// </summary>
        protected override void Cancel()
        {
            Dispose();
            this.Stream = null;
        }

        /// <summary>
        /// The opened file stream is closed by the handler only if autoDisposeStream is true;
        /// otherwise the caller must close it.
        /// </summary>
        public static CefDefaultResourceHandler FromFilePath(string filePath, string mimeType = null, bool autoDisposeStream = false)
        {
            return FromStream(File.OpenRead(filePath), mimeType ?? DefaultMimeType, autoDisposeStream);
        }

        public static CefDefaultResourceHandler FromStream(Stream stream, string mimeType = DefaultMimeType, bool autoDisposeStream = false)
        {
            return new CefDefaultResourceHandler(mimeType, stream, autoDisposeStream);
        }

        /// <summary>
        /// When AutoDisposeStream is false the stream is left open and is still referenced.
        /// </summary>
        public void Dispose()
        {
            if (this.AutoDisposeStream && this.Stream != null)
            {
                this.Stream.Dispose();
                this.Stream = null;
            }
        }
        protected override bool Open(CefRequest request, out bool handleRequest, CefCallback callback)
        {
            handleRequest = true;

            return true;
        }
        protected override bool Skip(long bytesToSkip, out long bytesSkipped, CefResourceSkipCallback callback)
        {
            bytesSkipped = 0;

            return true;
        }
        protected override bool Read(IntPtr dataOut, int bytesToRead, out int bytesRead, CefResourceReadCallback callback)
        {
            bytesRead = 0;

            return true;
        }
    }
}

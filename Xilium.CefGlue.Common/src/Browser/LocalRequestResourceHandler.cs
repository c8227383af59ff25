/*
 * Serves browser requests from files on local disk. ProcessRequest maps the URL to a file path and
 * reads either the whole file or a requested byte range into memory. It records the status,
 * headers and body in a CefResource. GetResponseHeaders then emits those values, and ReadResponse
 * streams the body in chunks. Open and Read decline, so CEF falls back to the legacy
 * ProcessRequest and ReadResponse calls, which run in that order for one request.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Xilium.CefGlue.Common.Asar; 

namespace Xilium.CefGlue.Common.Browser;

internal class LocalRequestResourceHandler : CefResourceHandler
{
    /// <summary>
    /// Maps relative request paths to disk paths; it is wrapped per request when the host names an
    /// app.
    /// </summary>
    private readonly IPathFormatter _pathFormatter;

    protected CefResource _cefResource;
    protected bool _completed;
    protected int _totalBytesRead;

    public LocalRequestResourceHandler(IPathFormatter pathFormatter)
    {
        _cefResource = new CefResource();
        _pathFormatter = pathFormatter;
    }

    [Obsolete("ProcessRequest is obsolete.")]
    protected override bool ProcessRequest(CefRequest request, CefCallback callback)
    {
        using (callback)
        {
            // Reset the body and progress left from any earlier request.
            _totalBytesRead = 0;
            _cefResource.Content = null;
            _cefResource.MemoryContent = null;
            _completed = false;

            var uri = new Uri(request.Url);
            var host = uri.Host;
            // A host ending in the fixed app suffix names an app, and the part before the suffix
            // becomes the app id; other hosts use the main formatter directly.
            var appId = host.EndsWith(".local.app.torrevik.re") ? host.Replace(".local.app.torrevik.re", "") : null;
            IPathFormatter formatter = appId is null
                ? _pathFormatter
                : new AppPathFormatter(appId, _pathFormatter) ;
            // LocalPath is unescaped, and trimming the slashes makes it relative, so the formatter
            // treats it as app content.
            string filepath = formatter.FormatPath(uri.LocalPath.Trim('/'));

            // Missing file: a 404 with no body and no extra headers.
            if (!File.Exists(filepath))
            {
                _cefResource.StatusCode = HttpStatusCode.NotFound;
                _cefResource.StatusText = $"Not Found {filepath}";
                callback.Continue();
                return true;
            }

            try
            {
                string range = null;
                long? rangeStart = null;
                long? rangeEnd = null;

                // Only 'bytes=' ranges are honoured; any other Range value serves the whole file.
                if (request.GetHeaderByName("Range") is { } rangeHeader && rangeHeader.StartsWith("bytes="))
                {
                    range = rangeHeader;
                    // Example: 'bytes=100-199' gives start 100 and end 199, and 'bytes=100-'
                    // leaves the end unset. 'bytes=-500' has no start and falls to the full-file
                    // branch. Values beyond int range fail to parse the same way.
                    var parts = range.Split('=')[1].Split('-');
                    if (int.TryParse(parts[0], out var s)) rangeStart = s;
                    if (parts.Length > 1 && int.TryParse(parts[1], out var e)) rangeEnd = e;
                }

                if (rangeStart.HasValue)
                {
                    using var fileStream = File.OpenRead(filepath);
                    fileStream.Seek(rangeStart!.Value, SeekOrigin.Begin);
                    // An open end is capped at 1048576 past the start or at the last byte.
                    // Example: a 5000-byte file with 'bytes=1000-' gives end 4999, length 4000 and
                    // Content-Range 'bytes 1000-4999/5000'.
                    rangeEnd ??= Math.Min(rangeStart.Value + 1048576, fileStream.Length - 1);
                    // Range ends are inclusive, hence the +1.
                    var length = rangeEnd.Value - rangeStart.Value + 1;
                    var buffer = new byte[length];
                    // ReadExactly throws if the file holds fewer bytes than asked for, and that
                    // lands in the 500 branch.
                    fileStream.ReadExactly(buffer,0,(int)length);

                    // Dictionary.Add throws on a duplicate key, so these calls rely on each
                    // request getting a fresh handler.
                    _cefResource.Headers.Add("Accept-Ranges", ["bytes"]);
                    _cefResource.Headers.Add("Content-Range",
                        [$"bytes {rangeStart}-{rangeEnd}/{fileStream.Length}"]);
                    _cefResource.Headers.Add("Content-Length", [length.ToString()]);
                    _cefResource.Headers.Add("Access-Control-Allow-Origin", ["*"]);
                    _cefResource.Content = new MemoryStream(buffer);
                    _cefResource.MimeType = Asar.MimeMapper.GetMimeType(Path.GetExtension(filepath));
                    _cefResource.StatusCode = HttpStatusCode.PartialContent;
                    _cefResource.StatusText = "Partial Content";
                }
                else
                {
                    using var fileStream = File.OpenRead(filepath);
                    _cefResource.Headers.Add("Content-Length", [fileStream.Length.ToString()]);
                    _cefResource.Headers.Add("Access-Control-Allow-Origin", ["*"]);
                    // The whole file is copied into memory before the response starts.
                    var ms = new MemoryStream();
                    fileStream.CopyTo(ms);
                    _cefResource.Content = ms;
                    _cefResource.MimeType = Asar.MimeMapper.GetMimeType(Path.GetExtension(filepath));
                    _cefResource.StatusCode = HttpStatusCode.OK;
                    _cefResource.StatusText = "OK";
                }
            }
            catch (Exception ex)
            {
                _cefResource.Content = null;
                _cefResource.MemoryContent = null;
                _cefResource.StatusCode = HttpStatusCode.InternalServerError;
                _cefResource.StatusText = $"Error {ex}";
            }
            finally
            {
                // Continue runs in finally so CEF gets its callback even after a 500.
                callback.Continue();
            }

            return true;
        }
    }

    protected override void GetResponseHeaders(CefResponse response, out long responseLength,
        out string redirectUrl)
    {
        // -1 means an unknown length, so the body ends when ReadResponse returns false.
        responseLength = -1;
        redirectUrl = string.Empty;
        try
        {
            var headers = response.GetHeaderMap();
            // Only the first value of each header is sent.
            foreach (var l in _cefResource.Headers) headers.Add(l.Key, l.Value.FirstOrDefault());
            response.SetHeaderMap(headers);

            response.Status = (int)_cefResource.StatusCode;
            response.MimeType = _cefResource.MimeType;
            response.StatusText = _cefResource.StatusText;
        }
        catch (Exception ex)
        {
            response.Status = (int)_cefResource.StatusCode;
            response.MimeType = _cefResource.MimeType;
            response.StatusText = $"Error {ex}";
        }
    }

    [Obsolete("ReadResponse is obsolete.")]
    protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead,
        CefCallback callback)
    {
        var length = 0;
        try
        {
            // End of body: all state is reset, including _completed, so the instance could serve
            // another request.
            if (_completed)
            {
                bytesRead = 0;
                _totalBytesRead = 0;
                _cefResource.Content = null;
                _cefResource.MemoryContent = null;
                _completed = false;
                return false;
            }

            if (_cefResource.MemoryContent is {} mem)
            {
                var totalLength = mem.Length;
                length = Math.Min(totalLength - _totalBytesRead, bytesToRead);
                var span = _cefResource.MemoryContent.Value.Slice(_totalBytesRead, length);

                response.Write(span.Span);

                _totalBytesRead += length;
                if (_totalBytesRead >= totalLength) _completed = true;
            }
            else if (_cefResource.Content != null)
            {
                // ToArray returns the whole content regardless of the stream position, so
                // _totalBytesRead alone tracks progress.
                var buffer = _cefResource.Content.ToArray();
                // Example: a 1500-byte body read with bytesToRead 1024 writes 1024 bytes, then 476
                // and completes.
                length = Math.Min(buffer.Length - _totalBytesRead, bytesToRead);

                response.Write(buffer, _totalBytesRead, length);

                _totalBytesRead += length;
                if (_totalBytesRead >= buffer.Length) _completed = true;
            }
            else
            {
                // No body, as for a 404 or 500.
                bytesRead = 0;
                _completed = true;
                return false;
            }
        }
        catch { }

        bytesRead = length;
        return true;
    }

    protected override void Cancel()
    {
    }

    protected override bool Open(CefRequest request, out bool handleRequest, CefCallback callback)
    {
        // Returning false with handleRequest false makes CEF use ProcessRequest.
        handleRequest = false;
        return false;
    }

    protected override bool Skip(long bytesToSkip, out long bytesSkipped, CefResourceSkipCallback callback)
    {
        bytesSkipped = bytesToSkip;
        return true;
    }

    protected override bool Read(Stream response, int bytesToRead, out int bytesRead, CefResourceReadCallback callback)
    {
        // -1 with false makes CEF call ReadResponse.
        bytesRead = -1;
        return false;
    }
}

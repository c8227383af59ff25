/*
 * Serves browser requests from files packed in an in-memory ASAR archive. ProcessRequest maps the
 * URL path to an entry in the file list. It stores a slice of the archive bytes, a status and a
 * MIME type in a CefResource. GetResponseHeaders then copies that status out, and ReadResponse
 * streams the slice in chunks. Open and Read decline, so CEF falls back to the legacy
 * ProcessRequest and ReadResponse calls, which run in that order for each request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Xilium.CefGlue;

namespace Xilium.CefGlue.Common.Asar;

public class AsarResourceHandler : CefResourceHandler
{
    /// <summary>
    /// Entries searched by path; the first case-insensitive match wins.
    /// </summary>
    private readonly List<AsarFile> _files;
    /// <summary>
    /// The whole archive; each file is a slice of it, located by its Offset and Size.
    /// </summary>
    private readonly Memory<byte> _asarBytes;

    /// <summary>
    /// Per-request result shared by ProcessRequest, GetResponseHeaders and ReadResponse.
    /// </summary>
    protected CefResource _cefResource;
    protected bool _completed;
    /// <summary>
    /// Bytes of the body already written, which is also where the next chunk starts.
    /// </summary>
    protected int _totalBytesRead;

    public AsarResourceHandler(Memory<byte> asarBytes, List<AsarFile> files)
    {
        _files = files;
        _asarBytes = asarBytes;
        _cefResource = new CefResource();
    }

    [Obsolete("ProcessRequest is obsolete.")]
    protected override bool ProcessRequest(CefRequest request, CefCallback callback)
    {
        using (callback)
        {
            // Clear the previous response so a reused instance starts from an empty body.
            _totalBytesRead = 0;
            _cefResource.Content = null;
            _cefResource.MemoryContent = null;
            _completed = false;

            var url = new Uri(request.Url);
            // AbsolutePath keeps percent-escapes, so the lookup compares the escaped form.
            var file = url.AbsolutePath;
            // A path ending in '/' has no file name, so 'index.html' is appended: '/docs/' becomes
            // '/docs/index.html', then 'docs/index.html' after the trim.
            if (string.IsNullOrEmpty(Path.GetFileName(file))) file = Path.Combine(file, "index.html");
            file = file.TrimStart('/');

            // Entries with a null Path never match.
            var archiveFile = _files.FirstOrDefault(f => f.Path?.Equals(file, StringComparison.OrdinalIgnoreCase) ?? false);
            if (archiveFile == null)
            {
                _cefResource.StatusCode = HttpStatusCode.NotFound;
                _cefResource.StatusText = $"Not Found {file}";
                // Continue tells CEF the headers are ready; the 404 has no body, so ReadResponse
                // ends at once.
                callback.Continue();
            }
            else
            {
                try
                {
                    // Slicing does not copy the archive; an Offset plus Size beyond its length
                    // throws, and the catch turns that into a 500.
                    var data = _asarBytes.Slice(archiveFile.Offset, archiveFile.Size);
                    _cefResource.MemoryContent = data;
                    _cefResource.MimeType = Asar.MimeMapper.GetMimeType(Path.GetExtension(file));
                    _cefResource.StatusCode = HttpStatusCode.OK;
                    _cefResource.StatusText = "OK";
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
                    // Runs on success and failure alike, so CEF is not left waiting for the
                    // headers.
                    callback.Continue();
                }
            }

            // True means this handler takes the request, whatever its status.
            return true;
        }
    }

    protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
    {
        // -1 leaves the length unknown, so CEF reads until ReadResponse returns false; the empty
        // redirect URL means no redirect.
        responseLength = -1;
        redirectUrl = string.Empty;
        try
        {
            var headers = response.GetHeaderMap();
            // Adds a permissive CORS header and a marker header to the headers CEF already holds.
            headers.Add("Access-Control-Allow-Origin", "*");
            headers.Add("x-asar", "true");
            response.SetHeaderMap(headers);

            response.Status = (int)_cefResource.StatusCode;
            response.MimeType = _cefResource.MimeType;
            response.StatusText = _cefResource.StatusText;
        }
        catch (Exception ex)
        {
            // If header handling throws, status and MIME type still go out, with the exception
            // text as the status text.
            response.Status = (int)_cefResource.StatusCode;
            response.MimeType = _cefResource.MimeType;
            response.StatusText = $"Error {ex}";
        }
    }

    [Obsolete("ReadResponse is obsolete.")]
    protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
    {
        var length = 0;
        try
        {
            // The previous call wrote the last chunk, so returning false ends the body.
            if (_completed)
            {
                bytesRead = 0;
                _totalBytesRead = 0;
                _cefResource.Content = null;
                _cefResource.MemoryContent = null;
                return false;
            }

            if (_cefResource.MemoryContent is {} mem)
            {
                var totalLength = mem.Length;
                // Example: a 5000-byte file read with bytesToRead 4096 writes 4096 bytes, then 904
                // and sets _completed; a third call returns false.
                length = Math.Min(totalLength - _totalBytesRead, bytesToRead);
                var span = _cefResource.MemoryContent.Value.Slice(_totalBytesRead, length);

                response.Write(span.Span);

                _totalBytesRead += length;
                if (_totalBytesRead >= totalLength) _completed = true;
            } else if (_cefResource.Content != null)
            {
                var buffer = _cefResource.Content.ToArray();
                length = Math.Min(buffer.Length - _totalBytesRead, bytesToRead);

                response.Write(buffer, _totalBytesRead, length);

                _totalBytesRead += length;
                if (_totalBytesRead >= buffer.Length) _completed = true;
            }
            else
            {
                // No body, as for a 404 or 500, so the response ends at once.
                bytesRead = 0;
                _completed = true;
                return false;
            }
        } catch { }

        bytesRead = length;
        return true;
    }

    protected override void Cancel() { }
    protected override bool Open(CefRequest request, out bool handleRequest, CefCallback callback)
    {
        // Returning false with handleRequest false sends CEF to the legacy ProcessRequest path.
        handleRequest = false;
        return false;
    }

    protected override bool Skip(long bytesToSkip, out long bytesSkipped, CefResourceSkipCallback callback)
    {
        bytesSkipped = 0;
        return true;
    }

    protected override bool Read(Stream response, int bytesToRead, out int bytesRead, CefResourceReadCallback callback)
    {
        // -1 with false makes CEF call ReadResponse instead.
        bytesRead = -1;
        return false;
    }
}

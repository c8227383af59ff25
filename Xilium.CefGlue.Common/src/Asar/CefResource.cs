/*
 * Carries one response between a resource handler's steps: status, MIME type, extra headers, and a
 * body held either as a MemoryStream or as a memory slice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Xilium.CefGlue;

namespace Xilium.CefGlue.Common.Asar;

public class CefResource
{
    public CefResource()
    {
        // Defaults give a 200 plain-text response until a handler sets other values.
        StatusCode = HttpStatusCode.OK;
        StatusText = "Ok";
        MimeType = "text/plain";
        Headers = new Dictionary<string, string[]>();
    }

    public MemoryStream Content { get; set; }
    public string MimeType { get; set; }
    public HttpStatusCode StatusCode { get; set; }
    public string StatusText { get; set; }
    public IDictionary<string, string[]> Headers { get; set; }
    /// <summary>
    /// Readers check this before Content, so it wins when both are set.
    /// </summary>
    public Memory<byte>? MemoryContent { get; set; }
}

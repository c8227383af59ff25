using System;
using System.Collections.Generic;

namespace Xilium.CefGlue.Common.Asar;

public static class MimeMapper
{
    /// <summary>
    /// Keys include the leading dot and match case-insensitively, so ".PNG" finds image/png but
    /// "png" does not. Null and unlisted extensions fall through to application/octet-stream.
    /// </summary>
    private static readonly Dictionary<string, string> Types = new(StringComparer.OrdinalIgnoreCase)
    {
        [".html"] = "text/html", [".htm"] = "text/html", [".css"] = "text/css", [".txt"] = "text/plain",
        [".js"] = "text/javascript", [".mjs"] = "text/javascript", [".json"] = "application/json", [".map"] = "application/json",
        [".xml"] = "application/xml", [".wasm"] = "application/wasm", [".pdf"] = "application/pdf",
        [".png"] = "image/png", [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".gif"] = "image/gif",
        [".svg"] = "image/svg+xml", [".ico"] = "image/x-icon", [".webp"] = "image/webp",
        [".woff"] = "font/woff", [".woff2"] = "font/woff2", [".ttf"] = "font/ttf", [".otf"] = "font/otf",
        [".mp3"] = "audio/mpeg", [".wav"] = "audio/wav", [".ogg"] = "audio/ogg", [".mp4"] = "video/mp4", [".webm"] = "video/webm",
    };

    /// <summary>The MIME type for a file extension such as ".html"; unknown ones are binary data.</summary>
    public static string GetMimeType(string extension) =>
        extension != null && Types.TryGetValue(extension, out var type) ? type : "application/octet-stream";
}

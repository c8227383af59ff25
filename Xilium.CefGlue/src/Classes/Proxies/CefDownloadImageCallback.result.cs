/*
 * Sealed class for the download-image callback, with an internal conversion to its native struct
 * pointer.
 */
using System;
using Xilium.CefGlue.Interop;

namespace Xilium.CefGlue.Classes.Proxies
{
    /// <summary>
    /// Download image callback.
    /// </summary>
    public sealed class CefDownloadImageCallback
    {

        internal unsafe cef_download_image_callback_t* ToNative()
        {
            throw new Exception();
        }
    }
}

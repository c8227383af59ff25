// Stand-in for the engine's native interop structs (see CefRuntime.cs): only the ones the
// parts name, with no native side behind them.
namespace Xilium.CefGlue.Interop
{
    internal struct cef_download_image_callback_t
    {
    }
}

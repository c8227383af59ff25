/*
 * Carries a WPF writeable bitmap and a raw pointer to paint event handlers.
 */
using System.Windows.Media.Imaging;

namespace Xilium.CefGlue.WPF
{
    public class OnPainterEventsArgs : System.EventArgs
    {
        public WriteableBitmap bitmap;
        public System.IntPtr buffer;
    }

    public delegate void BitmapPaintHandle(object sender, OnPainterEventsArgs e);
}

using System;

namespace NativeInterop
{
    /// <summary>
    /// Function table at the head of a NativeHandle: one pointer for each callback that
    /// NativeHandle declares, in that order.
    /// </summary>
    internal struct NativeVTable
    {
        internal IntPtr ReadBlock;
        internal IntPtr GetSize;
        internal IntPtr Close;
        internal IntPtr Flush;
        internal IntPtr Lock;
        internal IntPtr Release;
        internal IntPtr Seek;
        internal IntPtr Sync;
    }
}

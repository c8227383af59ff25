/*
 * Lays out a native-memory block that starts with a VTable value and five pointer-sized slots, and
 * declares unmanaged delegate types that each take a pointer to such a block as their first
 * argument. Blocks are released through Destroy, so they must come from Marshal.AllocHGlobal.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace NativeInterop
{
    internal unsafe struct NativeHandle
    {
        /// <summary>
        /// The struct uses C#'s default sequential layout, so field order fixes the unmanaged
        /// offsets and this field sits at offset zero.
        /// </summary>
        internal NativeVTable VTable;

        internal IntPtr State;
        internal IntPtr Data;
        internal IntPtr Flags;
        internal IntPtr Extra;
        internal IntPtr Cookie;

        /// <summary>
        /// Computed once at type initialization from the marshaled layout, so it includes the
        /// VTable field's size and any padding.
        /// </summary>
        private static Int32 Size = Marshal.SizeOf(typeof(NativeHandle));

        /// <summary>
        /// The pointer dangles afterward, and the fields are not released first.
        /// </summary>
        internal static void Destroy(NativeHandle* m)
        {
            Marshal.FreeHGlobal((IntPtr)m);
        }

        /// <summary>
        /// Winapi selects the platform's default calling convention, and
        /// SuppressUnmanagedCodeSecurity skips the security stack walk on each call; every callback
        /// below uses this pair.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi), SuppressUnmanagedCodeSecurity]
        internal unsafe delegate UIntPtr ReadBlockCallback(NativeHandle* self, void* ptr, UIntPtr size, UIntPtr n);
        [UnmanagedFunctionPointer(CallingConvention.Winapi), SuppressUnmanagedCodeSecurity]
        internal unsafe delegate Int64 GetSizeCallback(NativeHandle* self);
        [UnmanagedFunctionPointer(CallingConvention.Winapi), SuppressUnmanagedCodeSecurity]
        internal unsafe delegate Int32 CloseCallback(NativeHandle* self);
        // https://docs.microsoft.com/en-us/cpp/c-runtime-library/reference/fflush?view=vs-2019
        [UnmanagedFunctionPointer(CallingConvention.Winapi), SuppressUnmanagedCodeSecurity]
        internal unsafe delegate Int32 FlushCallback(NativeHandle* self);
        [UnmanagedFunctionPointer(CallingConvention.Winapi), SuppressUnmanagedCodeSecurity]
        internal unsafe delegate Int32 LockCallback(NativeHandle* self);
        [UnmanagedFunctionPointer(CallingConvention.Winapi), SuppressUnmanagedCodeSecurity]
        internal unsafe delegate void ReleaseCallback(NativeHandle* self);
        // https://docs.microsoft.com/en-us/cpp/c-runtime-library/reference/fseek-fseeki64-fseeki64-nolock-l-fseeko64-fseeko64-l?view=vs-2019
        [UnmanagedFunctionPointer(CallingConvention.Winapi), SuppressUnmanagedCodeSecurity]
        internal unsafe delegate Int32 SeekCallback(NativeHandle* self, Int64 offset, Int32 whence);
        [UnmanagedFunctionPointer(CallingConvention.Winapi), SuppressUnmanagedCodeSecurity]
        internal unsafe delegate Int32 SyncCallback(NativeHandle* self);
    }

}

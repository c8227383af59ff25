/*
 * Win32 interop for the host window: SendMessage with a by-reference data structure, PostMessage,
 * the message number the cookie visitor sends, and the ShowWindowFlags values.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms {
    public class MessageDefine {
        public static int WM_DATATRANSFER = 0x4A;
    }

    /// <summary>
    /// Sequential layout keeps the fields in declared order for native code; lpData is marshaled as
    /// a pointer to an ANSI copy of the string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MessageDataStruct
    {
        public IntPtr dwData;
        public int cbData;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }

    public enum ShowWindowFlags : int
    {
        SW_HIDE = 0,
        SW_SHOWNORMAL = 1,
        SW_SHOWMINIMIZED = 2,
        SW_SHOWMAXIMIZED = 3,
        SW_SHOWNOACTIVATE = 4,
        SW_SHOW = 5,
        SW_MINIMIZE = 6,
        SW_SHOWMINNOACTIVE = 7,
        SW_SHOWNA = 8,
        SW_RESTORE = 9,
        SW_SHOWDEFAULT = 10,
        SW_FORCEMINIMIZE = 11
    }
}

namespace Xilium.CefGlue.WindowsForms {
    internal static class NativeMethods {
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, ref MessageDataStruct lParam);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}

/*
 * Declares P/Invoke entry points into the Objective-C runtime for sending messages with
 * pointer-sized arguments and a pointer result. Each pair calls objc_msgSend on an object or
 * objc_msgSendSuper for its superclass, with zero to three IntPtr arguments after the selector.
 * The Super variants take the address of an objc_super record, such as NSObject.SuperHandle, in
 * place of the receiver.
 */
using System;
using System.Runtime.InteropServices;

namespace Xilium.CefGlue
{
    // Clone from MonoMac.ObjCRuntime
    internal static class Messaging
    {
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint="objc_msgSend")]
        public extern static IntPtr IntPtr_objc_msgSend(IntPtr receiver, IntPtr selector);
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint="objc_msgSendSuper")]
        public extern static IntPtr IntPtr_objc_msgSendSuper(IntPtr receiver, IntPtr selector);
    
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint="objc_msgSend")]
        public extern static IntPtr IntPtr_objc_msgSend_IntPtr_(IntPtr receiver, IntPtr selector, IntPtr arg1);
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint="objc_msgSendSuper")]
        public extern static IntPtr IntPtr_objc_msgSendSuper_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1);
    
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint="objc_msgSend")]
        public extern static IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2);
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint="objc_msgSendSuper")]
        public extern static IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2);
    
        /// <summary>
        /// CefUrlProtocol's constructor sends the three-argument initializer through this pair.
        /// </summary>
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint="objc_msgSend")]
        public extern static IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint="objc_msgSendSuper")]
        public extern static IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);
    }
}

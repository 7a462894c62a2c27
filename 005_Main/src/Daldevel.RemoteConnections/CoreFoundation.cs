/*
 * P/Invoke bindings into the macOS CoreFoundation framework for releasing objects, reading the
 * members of a CFSet and extracting an integer from a CFNumber, plus the type code that selects a
 * 32-bit signed read.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteConnections
{
    public class CoreFoundation
    {
        [DllImport ("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
        public static extern int CFRelease(
            IntPtr obj);

        [DllImport ("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
        public static extern int CFSetGetCount(
            IntPtr setRef);

        /// <summary>
        /// values must point to caller-allocated memory with room for CFSetGetCount pointer-sized
        /// entries.
        /// </summary>
        [DllImport ("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
        public static extern int CFSetGetValues(
            IntPtr setRef,
            IntPtr values);

        [DllImport ("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
        public static extern int CFNumberGetValue(
            IntPtr number,
            int type,
            out int val);

        public static readonly int kCFNumberSInt32Type = 3;
    }
}

/*
 * P/Invoke bindings into the macOS IOKit HID manager API: create a manager, give it a
 * device-matching dictionary, open it, copy the matching devices as a CFSet and read properties
 * from each device. Returned objects are raw CF pointers, handled with the CoreFoundation
 * bindings.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteConnections
{
    public class IOKit
    {
        [DllImport ("/System/Library/Frameworks/IOKit.framework/IOKit")]
        public static extern IntPtr IOHIDManagerCreate(
            IntPtr allocator,
            uint options);

        [DllImport ("/System/Library/Frameworks/IOKit.framework/IOKit")]
        public static extern uint IOHIDManagerOpen(
            IntPtr manager,
            uint options);

        [DllImport ("/System/Library/Frameworks/IOKit.framework/IOKit")]
        public static extern void IOHIDManagerSetDeviceMatching(
            IntPtr manager,
            IntPtr matching);

        /// <summary>
        /// Follows the CF Copy rule, so the caller owns the returned set and must release it with
        /// CFRelease.
        /// </summary>
        [DllImport ("/System/Library/Frameworks/IOKit.framework/IOKit")]
        public static extern IntPtr IOHIDManagerCopyDevices(
            IntPtr manager);

        [DllImport ("/System/Library/Frameworks/IOKit.framework/IOKit")]
        public static extern IntPtr IOHIDDeviceGetProperty(
            IntPtr device,
            IntPtr key);
        
        /// <summary>
        /// Success value to compare with the result of IOHIDManagerOpen.
        /// </summary>
        public static readonly uint NoErr = 0;
        public static readonly uint kIOHIDOptionsTypeNone = 0;
		
        public static readonly string kIOHIDVendorIDKey = "VendorID";
        public static readonly string kIOHIDProductIDKey = "ProductID";
        public static readonly string kIOHIDCountryCodeKey = "CountryCode";
    }
}

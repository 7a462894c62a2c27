// The binding's messaging class: objc_msgSend and objc_msgSendSuper in the forms the bindings call, sent through MonoMac's
// ObjCRuntime.Messaging, which sends them on to the Objective-C runtime.
using System;
using System.Reflection;
using ObjC = MonoMac.ObjCRuntime.Messaging;

namespace NativeBindings.API {
	static class Messaging {
		internal static Assembly this_assembly = typeof (Messaging).Assembly;

		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector) => ObjC.IntPtr_objc_msgSend (receiver, selector);

		public static IntPtr IntPtr_objc_msgSendSuper (IntPtr superReceiver, IntPtr selector) => ObjC.IntPtr_objc_msgSendSuper (superReceiver, selector);

		public static IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr superReceiver, IntPtr selector, IntPtr arg1) => ObjC.IntPtr_objc_msgSendSuper_IntPtr (superReceiver, selector, arg1);

		public static IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (IntPtr superReceiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3) => ObjC.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (superReceiver, selector, arg1, arg2, arg3);

		public static IntPtr IntPtr_objc_msgSendSuper_int (IntPtr superReceiver, IntPtr selector, int arg1) => ObjC.IntPtr_objc_msgSendSuper_int (superReceiver, selector, arg1);

		public static IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1) => ObjC.IntPtr_objc_msgSend_IntPtr (receiver, selector, arg1);

		public static IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3) => ObjC.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr (receiver, selector, arg1, arg2, arg3);

		public static IntPtr IntPtr_objc_msgSend_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, ref IntPtr arg2) => ObjC.IntPtr_objc_msgSend_IntPtr_ref_IntPtr (receiver, selector, arg1, ref arg2);

		public static IntPtr IntPtr_objc_msgSend_UInt32 (IntPtr receiver, IntPtr selector, UInt32 arg1) => ObjC.IntPtr_objc_msgSend_UInt32 (receiver, selector, arg1);

		public static IntPtr IntPtr_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1) => ObjC.IntPtr_objc_msgSend_int (receiver, selector, arg1);

		public static UInt32 UInt32_objc_msgSend (IntPtr receiver, IntPtr selector) => ObjC.UInt32_objc_msgSend (receiver, selector);

		public static UInt32 UInt32_objc_msgSendSuper (IntPtr superReceiver, IntPtr selector) => ObjC.UInt32_objc_msgSendSuper (superReceiver, selector);

		public static UInt32 UInt32_objc_msgSendSuper_int (IntPtr superReceiver, IntPtr selector, int arg1) => ObjC.UInt32_objc_msgSendSuper_int (superReceiver, selector, arg1);

		public static UInt32 UInt32_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1) => ObjC.UInt32_objc_msgSend_int (receiver, selector, arg1);

		public static UInt64 UInt64_objc_msgSendSuper_int (IntPtr superReceiver, IntPtr selector, int arg1) => ObjC.UInt64_objc_msgSendSuper_int (superReceiver, selector, arg1);

		public static UInt64 UInt64_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1) => ObjC.UInt64_objc_msgSend_int (receiver, selector, arg1);

		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector) => ObjC.bool_objc_msgSend (receiver, selector);

		public static bool bool_objc_msgSendSuper (IntPtr superReceiver, IntPtr selector) => ObjC.bool_objc_msgSendSuper (superReceiver, selector);

		public static bool bool_objc_msgSendSuper_int (IntPtr superReceiver, IntPtr selector, int arg1) => ObjC.bool_objc_msgSendSuper_int (superReceiver, selector, arg1);

		public static bool bool_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1) => ObjC.bool_objc_msgSend_int (receiver, selector, arg1);

		public static bool bool_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1) => ObjC.bool_objc_msgSend_IntPtr (receiver, selector, arg1);

		public static int int_objc_msgSendSuper_int (IntPtr superReceiver, IntPtr selector, int arg1) => ObjC.int_objc_msgSendSuper_int (superReceiver, selector, arg1);

		public static int int_objc_msgSendSuper_int_IntPtr (IntPtr superReceiver, IntPtr selector, int arg1, IntPtr arg2) => ObjC.int_objc_msgSendSuper_int_IntPtr (superReceiver, selector, arg1, arg2);

		public static int int_objc_msgSendSuper_int_UInt32 (IntPtr superReceiver, IntPtr selector, int arg1, UInt32 arg2) => ObjC.int_objc_msgSendSuper_int_UInt32 (superReceiver, selector, arg1, arg2);

		public static int int_objc_msgSendSuper_int_UInt64 (IntPtr superReceiver, IntPtr selector, int arg1, UInt64 arg2) => ObjC.int_objc_msgSendSuper_int_UInt64 (superReceiver, selector, arg1, arg2);

		public static int int_objc_msgSendSuper_int_int (IntPtr superReceiver, IntPtr selector, int arg1, int arg2) => ObjC.int_objc_msgSendSuper_int_int (superReceiver, selector, arg1, arg2);

		public static int int_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1) => ObjC.int_objc_msgSend_int (receiver, selector, arg1);

		public static int int_objc_msgSend_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2) => ObjC.int_objc_msgSend_int_IntPtr (receiver, selector, arg1, arg2);

		public static int int_objc_msgSend_int_UInt32 (IntPtr receiver, IntPtr selector, int arg1, UInt32 arg2) => ObjC.int_objc_msgSend_int_UInt32 (receiver, selector, arg1, arg2);

		public static int int_objc_msgSend_int_UInt64 (IntPtr receiver, IntPtr selector, int arg1, UInt64 arg2) => ObjC.int_objc_msgSend_int_UInt64 (receiver, selector, arg1, arg2);

		public static int int_objc_msgSend_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2) => ObjC.int_objc_msgSend_int_int (receiver, selector, arg1, arg2);

		public static void void_objc_msgSend (IntPtr receiver, IntPtr selector) => ObjC.void_objc_msgSend (receiver, selector);

		public static void void_objc_msgSendSuper (IntPtr superReceiver, IntPtr selector) => ObjC.void_objc_msgSendSuper (superReceiver, selector);

		public static void void_objc_msgSendSuper_IntPtr (IntPtr superReceiver, IntPtr selector, IntPtr arg1) => ObjC.void_objc_msgSendSuper_IntPtr (superReceiver, selector, arg1);

		public static void void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (IntPtr superReceiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3) => ObjC.void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (superReceiver, selector, arg1, arg2, arg3);

		public static void void_objc_msgSendSuper_UInt16 (IntPtr superReceiver, IntPtr selector, UInt16 arg1) => ObjC.void_objc_msgSendSuper_UInt16 (superReceiver, selector, arg1);

		public static void void_objc_msgSendSuper_UInt16_UInt16 (IntPtr superReceiver, IntPtr selector, UInt16 arg1, UInt16 arg2) => ObjC.void_objc_msgSendSuper_UInt16_UInt16 (superReceiver, selector, arg1, arg2);

		public static void void_objc_msgSendSuper_UInt32 (IntPtr superReceiver, IntPtr selector, UInt32 arg1) => ObjC.void_objc_msgSendSuper_UInt32 (superReceiver, selector, arg1);

		public static void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1) => ObjC.void_objc_msgSend_IntPtr (receiver, selector, arg1);

		public static void void_objc_msgSend_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3) => ObjC.void_objc_msgSend_IntPtr_IntPtr_IntPtr (receiver, selector, arg1, arg2, arg3);

		public static void void_objc_msgSend_UInt16 (IntPtr receiver, IntPtr selector, UInt16 arg1) => ObjC.void_objc_msgSend_UInt16 (receiver, selector, arg1);

		public static void void_objc_msgSend_UInt16_UInt16 (IntPtr receiver, IntPtr selector, UInt16 arg1, UInt16 arg2) => ObjC.void_objc_msgSend_UInt16_UInt16 (receiver, selector, arg1, arg2);

		public static void void_objc_msgSend_UInt32 (IntPtr receiver, IntPtr selector, UInt32 arg1) => ObjC.void_objc_msgSend_UInt32 (receiver, selector, arg1);

		public static int int_objc_msgSendSuper_int_bool (IntPtr superReceiver, IntPtr selector, int arg1, bool arg2) => ObjC.int_objc_msgSendSuper_int_bool (superReceiver, selector, arg1, arg2);

		public static int int_objc_msgSend_int_bool (IntPtr receiver, IntPtr selector, int arg1, bool arg2) => ObjC.int_objc_msgSend_int_bool (receiver, selector, arg1, arg2);

		public static void void_objc_msgSendSuper_bool (IntPtr superReceiver, IntPtr selector, bool arg1) => ObjC.void_objc_msgSendSuper_bool (superReceiver, selector, arg1);

		public static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1) => ObjC.void_objc_msgSend_bool (receiver, selector, arg1);
	}
}

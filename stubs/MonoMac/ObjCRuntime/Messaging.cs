// Stands in for MonoMac.ObjCRuntime.Messaging: objc_msgSend dispatched to the receiver's exported managed method (or its
// native stand-in's, see Dispatcher); objc_msgSendSuper goes the same way (SuperHandle is the handle here).
using System;

namespace MonoMac.ObjCRuntime
{
	public static class Messaging
	{
		public static void void_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			Dispatcher.Send (receiver, selector);
		}

		public static void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			Dispatcher.Send (receiver, selector, arg1);
		}

		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			// Unlike objc_msgSend, which reads the return register as it is, this unboxes the
			// exported method's result: a void method or a null result throws
			// NullReferenceException, and any result type other than bool throws
			// InvalidCastException.
			return (bool) Dispatcher.Send (receiver, selector);
		}

		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			// A string result is wrapped in a new NSString that is kept alive only until the next
			// message on this thread; a result that is not null, an IntPtr, a string or an
			// NSObject throws InvalidCastException.
			return Dispatcher.ToHandle (Dispatcher.Send (receiver, selector));
		}

		public static IntPtr IntPtr_objc_msgSendSuper (IntPtr superReceiver, IntPtr selector)
		{
			return Dispatcher.ToHandle (Dispatcher.Send (superReceiver, selector));
		}

		public static IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr superReceiver, IntPtr selector, IntPtr arg1)
		{
			return Dispatcher.ToHandle (Dispatcher.Send (superReceiver, selector, arg1));
		}

		public static IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (IntPtr superReceiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3)
		{
			return Dispatcher.ToHandle (Dispatcher.Send (superReceiver, selector, arg1, arg2, arg3));
		}

		public static IntPtr IntPtr_objc_msgSendSuper_int (IntPtr superReceiver, IntPtr selector, int arg1)
		{
			return Dispatcher.ToHandle (Dispatcher.Send (superReceiver, selector, arg1));
		}

		public static IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return Dispatcher.ToHandle (Dispatcher.Send (receiver, selector, arg1));
		}

		public static IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3)
		{
			return Dispatcher.ToHandle (Dispatcher.Send (receiver, selector, arg1, arg2, arg3));
		}

		/// <summary>
		/// arg2 goes in by value, so nothing the exported method does reaches the caller's
		/// variable; objc_msgSend would pass its address for the callee to fill.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSend_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, ref IntPtr arg2)
		{
			return Dispatcher.ToHandle (Dispatcher.Send (receiver, selector, arg1, arg2));
		}

		public static IntPtr IntPtr_objc_msgSend_UInt32 (IntPtr receiver, IntPtr selector, UInt32 arg1)
		{
			return Dispatcher.ToHandle (Dispatcher.Send (receiver, selector, arg1));
		}

		public static IntPtr IntPtr_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return Dispatcher.ToHandle (Dispatcher.Send (receiver, selector, arg1));
		}

		public static UInt32 UInt32_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			// The result must be boxed as UInt32 exactly; an int result, though it has the same
			// size, throws InvalidCastException here.
			return (UInt32) Dispatcher.Send (receiver, selector);
		}

		public static UInt32 UInt32_objc_msgSendSuper (IntPtr superReceiver, IntPtr selector)
		{
			return (UInt32) Dispatcher.Send (superReceiver, selector);
		}

		public static UInt32 UInt32_objc_msgSendSuper_int (IntPtr superReceiver, IntPtr selector, int arg1)
		{
			return (UInt32) Dispatcher.Send (superReceiver, selector, arg1);
		}

		public static UInt32 UInt32_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return (UInt32) Dispatcher.Send (receiver, selector, arg1);
		}

		public static UInt64 UInt64_objc_msgSendSuper_int (IntPtr superReceiver, IntPtr selector, int arg1)
		{
			// Likewise, only a UInt64 result unboxes; a method that returns int or uint throws.
			return (UInt64) Dispatcher.Send (superReceiver, selector, arg1);
		}

		public static UInt64 UInt64_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return (UInt64) Dispatcher.Send (receiver, selector, arg1);
		}

		public static bool bool_objc_msgSendSuper (IntPtr superReceiver, IntPtr selector)
		{
			return (bool) Dispatcher.Send (superReceiver, selector);
		}

		public static bool bool_objc_msgSendSuper_int (IntPtr superReceiver, IntPtr selector, int arg1)
		{
			return (bool) Dispatcher.Send (superReceiver, selector, arg1);
		}

		public static bool bool_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return (bool) Dispatcher.Send (receiver, selector, arg1);
		}

		public static bool bool_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return (bool) Dispatcher.Send (receiver, selector, arg1);
		}

		public static int int_objc_msgSendSuper_int (IntPtr superReceiver, IntPtr selector, int arg1)
		{
			return (int) Dispatcher.Send (superReceiver, selector, arg1);
		}

		public static int int_objc_msgSendSuper_int_IntPtr (IntPtr superReceiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			return (int) Dispatcher.Send (superReceiver, selector, arg1, arg2);
		}

		public static int int_objc_msgSendSuper_int_UInt32 (IntPtr superReceiver, IntPtr selector, int arg1, UInt32 arg2)
		{
			return (int) Dispatcher.Send (superReceiver, selector, arg1, arg2);
		}

		public static int int_objc_msgSendSuper_int_UInt64 (IntPtr superReceiver, IntPtr selector, int arg1, UInt64 arg2)
		{
			return (int) Dispatcher.Send (superReceiver, selector, arg1, arg2);
		}

		public static int int_objc_msgSendSuper_int_int (IntPtr superReceiver, IntPtr selector, int arg1, int arg2)
		{
			return (int) Dispatcher.Send (superReceiver, selector, arg1, arg2);
		}

		public static int int_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return (int) Dispatcher.Send (receiver, selector, arg1);
		}

		public static int int_objc_msgSend_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			return (int) Dispatcher.Send (receiver, selector, arg1, arg2);
		}

		public static int int_objc_msgSend_int_UInt32 (IntPtr receiver, IntPtr selector, int arg1, UInt32 arg2)
		{
			return (int) Dispatcher.Send (receiver, selector, arg1, arg2);
		}

		public static int int_objc_msgSend_int_UInt64 (IntPtr receiver, IntPtr selector, int arg1, UInt64 arg2)
		{
			return (int) Dispatcher.Send (receiver, selector, arg1, arg2);
		}

		public static int int_objc_msgSend_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2)
		{
			return (int) Dispatcher.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper (IntPtr superReceiver, IntPtr selector)
		{
			Dispatcher.Send (superReceiver, selector);
		}

		public static void void_objc_msgSendSuper_IntPtr (IntPtr superReceiver, IntPtr selector, IntPtr arg1)
		{
			Dispatcher.Send (superReceiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (IntPtr superReceiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3)
		{
			Dispatcher.Send (superReceiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSendSuper_UInt16 (IntPtr superReceiver, IntPtr selector, UInt16 arg1)
		{
			Dispatcher.Send (superReceiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_UInt16_UInt16 (IntPtr superReceiver, IntPtr selector, UInt16 arg1, UInt16 arg2)
		{
			Dispatcher.Send (superReceiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_UInt32 (IntPtr superReceiver, IntPtr selector, UInt32 arg1)
		{
			Dispatcher.Send (superReceiver, selector, arg1);
		}

		public static void void_objc_msgSend_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3)
		{
			Dispatcher.Send (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSend_UInt16 (IntPtr receiver, IntPtr selector, UInt16 arg1)
		{
			Dispatcher.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_UInt16_UInt16 (IntPtr receiver, IntPtr selector, UInt16 arg1, UInt16 arg2)
		{
			Dispatcher.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_UInt32 (IntPtr receiver, IntPtr selector, UInt32 arg1)
		{
			Dispatcher.Send (receiver, selector, arg1);
		}

		public static int int_objc_msgSendSuper_int_bool (IntPtr superReceiver, IntPtr selector, int arg1, bool arg2)
		{
			return (int) Dispatcher.Send (superReceiver, selector, arg1, arg2);
		}

		public static int int_objc_msgSend_int_bool (IntPtr receiver, IntPtr selector, int arg1, bool arg2)
		{
			return (int) Dispatcher.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_bool (IntPtr superReceiver, IntPtr selector, bool arg1)
		{
			Dispatcher.Send (superReceiver, selector, arg1);
		}

		public static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			Dispatcher.Send (receiver, selector, arg1);
		}
	}
}

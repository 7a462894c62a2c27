// Stands in for MonoMac.ObjCRuntime.Messaging: objc_msgSend dispatched to the receiver's exported managed method.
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
			return (bool) Dispatcher.Send (receiver, selector);
		}

		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Dispatcher.ToHandle (Dispatcher.Send (receiver, selector));
		}
	}
}

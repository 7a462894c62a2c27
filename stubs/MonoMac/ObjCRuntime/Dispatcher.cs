// Stands in for the Objective-C runtime's message dispatch: a selector runs the managed method that exports it.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	static class Dispatcher
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// An object returned by a message lives at least until the next message sent on the same thread.
		[ThreadStatic]
		static object autoreleased;

		internal static MethodInfo FindExport (Type type, string selector)
		{
			for (; type != null; type = type.BaseType) {
				foreach (var method in type.GetMethods (Members)) {
					var export = (ExportAttribute) Attribute.GetCustomAttribute (method, typeof (ExportAttribute), false);
					if (export == null)
						continue;
					if (export.Selector == selector)
						return method;
				}
			}
			return null;
		}

		internal static object Send (IntPtr receiver, IntPtr selector, params object[] args)
		{
			string name = Selector.GetName (selector);
			var target = Runtime.GetNSObject (receiver);
			if (target == null)
				throw new InvalidOperationException (string.Format ("No object for handle 0x{0:x} (selector {1})", receiver.ToInt64 (), name));
			return Send (target, name, args);
		}

		internal static object Send (NSObject target, string selector, params object[] args)
		{
			var method = FindExport (target.GetType (), selector);
			if (method == null)
				throw new InvalidOperationException (string.Format ("-[{0} {1}]: unrecognized selector sent to instance", target.GetType ().Name, selector));
			var parameters = method.GetParameters ();
			var values = new object [parameters.Length];
			for (int i = 0; i < parameters.Length && i < args.Length; i++)
				values [i] = Convert (args [i], parameters [i].ParameterType);
			object result;
			try {
				result = method.Invoke (target, values);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				throw;
			}
			autoreleased = result;
			return result;
		}

		internal static IntPtr ToHandle (object value)
		{
			if (value == null)
				return IntPtr.Zero;
			if (value is IntPtr)
				return (IntPtr) value;
			if (value is string) {
				var str = new NSString ((string) value);
				autoreleased = str;
				return str.Handle;
			}
			return ((NSObject) value).Handle;
		}

		static object Convert (object arg, Type type)
		{
			if (arg is IntPtr) {
				var ptr = (IntPtr) arg;
				if (type == typeof (IntPtr))
					return ptr;
				if (type == typeof (string))
					return NSString.FromHandle (ptr);
				return Runtime.GetNSObject (ptr);
			}
			if (arg == null || type.IsInstanceOfType (arg))
				return arg;
			if (type == typeof (IntPtr) && arg is NSObject)
				return ((NSObject) arg).Handle;
			return System.Convert.ChangeType (arg, type);
		}
	}
}

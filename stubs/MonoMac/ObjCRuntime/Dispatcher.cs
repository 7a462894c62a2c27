// Stands in for the Objective-C runtime's message dispatch: a selector runs the managed method that exports it. An
// instance of a binding's wrapper class ([Register (name, true)] outside this stand-in) is answered by the stand-in native
// class of that name (MonoMac.Native), never by the wrapper's own exports; a message to a class runs its static exports.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	static class Dispatcher
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The native object behind each instance of a binding's wrapper class.
		static readonly ConditionalWeakTable<NSObject, object> natives = new ConditionalWeakTable<NSObject, object> ();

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

		// The object that answers obj's messages: obj, or the native object behind a binding's wrapper.
		internal static object Receiver (NSObject obj)
		{
			for (var type = obj.GetType (); type.Assembly != typeof (Dispatcher).Assembly; type = type.BaseType) {
				var register = (RegisterAttribute) Attribute.GetCustomAttribute (type, typeof (RegisterAttribute), false);
				if (register != null && register.IsWrapper)
					return natives.GetValue (obj, o => Activator.CreateInstance (NativeClass (register.Name), true));
			}
			return obj;
		}

		static Type NativeClass (string name)
		{
			var type = Type.GetType ("MonoMac.Native." + name);
			if (type == null)
				throw new InvalidOperationException (string.Format ("Class {0} is not loaded", name));
			return type;
		}

		internal static object Send (IntPtr receiver, IntPtr selector, params object[] args)
		{
			string name = Selector.GetName (selector);
			string className = Class.GetName (receiver);
			if (className != null)
				return Invoke (NativeClass (className), null, name, args);
			var target = Runtime.GetNSObject (receiver);
			if (target == null)
				throw new InvalidOperationException (string.Format ("No object for handle 0x{0:x} (selector {1})", receiver.ToInt64 (), name));
			return Send (target, name, args);
		}

		// A method that returns its receiver (an init) gives back the object the message was sent to.
		internal static object Send (NSObject target, string selector, params object[] args)
		{
			var receiver = Receiver (target);
			var result = Invoke (receiver.GetType (), receiver, selector, args);
			return result == receiver ? target : result;
		}

		static object Invoke (Type type, object target, string selector, object[] args)
		{
			var method = FindExport (type, selector);
			if (method == null)
				throw new InvalidOperationException (string.Format ("{0}[{1} {2}]: unrecognized selector sent to {3}", target == null ? "+" : "-", type.Name, selector, target == null ? "class" : "instance"));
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

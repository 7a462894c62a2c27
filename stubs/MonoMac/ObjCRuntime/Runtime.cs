// Stands in for MonoMac.ObjCRuntime.Runtime: every object gets a handle, and a handle maps back to its object.
using System;
using System.Collections.Generic;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	public static class Runtime
	{
		static readonly Dictionary<IntPtr, WeakReference> objects = new Dictionary<IntPtr, WeakReference> ();
		static long lastHandle = 0x10000;
		static int registrations;

		internal static IntPtr NewHandle ()
		{
			lock (objects)
				return new IntPtr (lastHandle += 16);
		}

		internal static void Register (IntPtr handle, NSObject obj)
		{
			lock (objects) {
				objects [handle] = new WeakReference (obj);
				if (++registrations % 4096 == 0) {
					var dead = new List<IntPtr> ();
					foreach (var pair in objects)
						if (!pair.Value.IsAlive)
							dead.Add (pair.Key);
					foreach (var key in dead)
						objects.Remove (key);
				}
			}
		}

		internal static void Unregister (IntPtr handle, NSObject obj)
		{
			lock (objects) {
				WeakReference reference;
				if (objects.TryGetValue (handle, out reference) && reference.Target == obj)
					objects.Remove (handle);
			}
		}

		public static NSObject GetNSObject (IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
				return null;
			lock (objects) {
				WeakReference reference;
				// An unknown or collected handle gives null here; MonoMac instead builds a new
				// managed wrapper for a live native object.
				return objects.TryGetValue (ptr, out reference) ? reference.Target as NSObject : null;
			}
		}

		public static T GetNSObject<T> (IntPtr ptr) where T : NSObject
		{
			return GetNSObject (ptr) as T;
		}
	}
}

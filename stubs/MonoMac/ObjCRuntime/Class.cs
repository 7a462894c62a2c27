// Stands in for MonoMac.ObjCRuntime.Class: class names interned to handles, apart from object handles (multiples of 16).
using System;
using System.Collections.Generic;

namespace MonoMac.ObjCRuntime
{
	public class Class
	{
		static readonly Dictionary<string, IntPtr> handles = new Dictionary<string, IntPtr> ();
		static readonly Dictionary<IntPtr, string> names = new Dictionary<IntPtr, string> ();

		public static IntPtr GetHandle (string name)
		{
			lock (handles) {
				IntPtr handle;
				// Any name gets a fresh handle, where objc_getClass gives zero for a class that is
				// not loaded.
				if (!handles.TryGetValue (name, out handle)) {
					handle = new IntPtr (0x800008 + handles.Count * 16);
					handles.Add (name, handle);
					names.Add (handle, name);
				}
				return handle;
			}
		}

		internal static string GetName (IntPtr handle)
		{
			lock (handles) {
				string name;
				return names.TryGetValue (handle, out name) ? name : null;
			}
		}
	}
}

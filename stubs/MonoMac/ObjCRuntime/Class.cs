// Stands in for MonoMac.ObjCRuntime.Class: class names interned to handles.
using System;
using System.Collections.Generic;

namespace MonoMac.ObjCRuntime
{
	public class Class
	{
		static readonly Dictionary<string, IntPtr> handles = new Dictionary<string, IntPtr> ();

		public static IntPtr GetHandle (string name)
		{
			lock (handles) {
				IntPtr handle;
				if (!handles.TryGetValue (name, out handle)) {
					handle = new IntPtr (0x800000 + handles.Count * 8);
					handles.Add (name, handle);
				}
				return handle;
			}
		}
	}
}

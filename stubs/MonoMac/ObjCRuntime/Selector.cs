// Stands in for MonoMac.ObjCRuntime.Selector: selector names interned to handles.
using System;
using System.Collections.Generic;

namespace MonoMac.ObjCRuntime
{
	public class Selector
	{
		static readonly Dictionary<string, IntPtr> handles = new Dictionary<string, IntPtr> ();
		static readonly Dictionary<IntPtr, string> names = new Dictionary<IntPtr, string> ();

		public Selector (string name)
		{
			Name = name;
			Handle = GetHandle (name);
		}

		public string Name { get; private set; }

		public IntPtr Handle { get; private set; }

		public static IntPtr GetHandle (string name)
		{
			lock (handles) {
				IntPtr handle;
				if (!handles.TryGetValue (name, out handle)) {
					// Handles here are counted up from 0x1000, not registered with the Objective-C
					// runtime.
					handle = new IntPtr (0x1000 + handles.Count * 8);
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

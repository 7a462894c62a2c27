// Stands in for MonoMac.ObjCRuntime.Dlfcn: the host's frameworks opened by path; a string constant holds its own name, as Foundation's do.
using System;
using System.Collections.Generic;
using System.IO;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	public static class Dlfcn
	{
		static readonly Dictionary<IntPtr, string> libraries = new Dictionary<IntPtr, string> ();

		public static IntPtr dlopen (string path, int mode)
		{
			if (path == null || !(path.StartsWith ("/System/Library/Frameworks/", StringComparison.Ordinal) || File.Exists (path)))
				return IntPtr.Zero;
			lock (libraries) {
				var handle = Runtime.NewHandle ();
				libraries.Add (handle, path);
				return handle;
			}
		}

		public static int dlclose (IntPtr handle)
		{
			lock (libraries)
				return libraries.Remove (handle) ? 0 : -1;
		}

		public static NSString GetStringConstant (IntPtr handle, string symbol)
		{
			lock (libraries)
				if (!libraries.ContainsKey (handle))
					return null;
			return new NSString (symbol);
		}
	}
}

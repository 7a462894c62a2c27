// Stands in for MonoMac.Foundation.NSBundle: the main bundle is the running program's base folder.
using System;
using System.IO;

namespace MonoMac.Foundation
{
	[Register ("NSBundle", true)]
	public class NSBundle : NSObject
	{
		static readonly NSBundle mainBundle = new NSBundle ();

		public static NSBundle MainBundle {
			get { return mainBundle; }
		}

		public string BundlePath {
			get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd (Path.DirectorySeparatorChar); }
		}
	}
}

// Stands in for MonoMac.AppKit.NSViewController: the controller of a view (a type only).
using System;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSViewController", true)]
	public class NSViewController : NSResponder
	{
		public NSViewController (NSObjectFlag t) : base (t)
		{
		}

		public NSViewController (IntPtr handle) : base (handle)
		{
		}
	}
}

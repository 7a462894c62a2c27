// Stands in for MonoMac.AppKit.NSView: a view, placed in a window.
using System;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSView", true)]
	public class NSView : NSResponder
	{
		public NSView ()
		{
		}

		public NSView (IntPtr handle) : base (handle)
		{
		}

		public NSWindow Window { get; set; }
	}
}

// Stands in for MonoMac.AppKit.NSWindowController: the controller of a window.
using System;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSWindowController", true)]
	public class NSWindowController : NSResponder
	{
		public NSWindowController (IntPtr handle) : base (handle)
		{
		}

		public NSWindowController (NSCoder coder)
		{
		}

		public NSWindowController (string windowNibName)
		{
		}

		public NSWindow Window { get; set; }
	}
}

// Stands in for MonoMac.AppKit.NSWindow: a window and its first responder.
using System;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSWindow", true)]
	public class NSWindow : NSResponder
	{
		public NSWindow ()
		{
		}

		public NSWindow (IntPtr handle) : base (handle)
		{
		}

		public NSWindow (NSCoder coder)
		{
		}

		public NSResponder FirstResponder { get; private set; }

		public bool MakeFirstResponder (NSResponder aResponder)
		{
			FirstResponder = aResponder;
			return true;
		}
	}
}

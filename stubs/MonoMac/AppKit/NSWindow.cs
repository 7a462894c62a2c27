// Stands in for MonoMac.AppKit.NSWindow: a window (no screen: any responder takes the focus).
using System;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSWindow", true)]
	public class NSWindow : NSResponder
	{
		public NSWindow (IntPtr handle) : base (handle)
		{
		}

		public NSWindow (NSCoder coder)
		{
		}

		// In memory any responder can take the focus.
		public bool MakeFirstResponder (NSResponder aResponder)
		{
			return true;
		}
	}
}

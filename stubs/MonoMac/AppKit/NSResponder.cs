// Stands in for MonoMac.AppKit.NSResponder: the base of the objects that take part in event handling (a type only).
using System;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSResponder", true)]
	public class NSResponder : NSObject
	{
		public NSResponder ()
		{
		}

		public NSResponder (NSObjectFlag t) : base (t)
		{
		}

		public NSResponder (IntPtr handle) : base (handle)
		{
		}
	}
}

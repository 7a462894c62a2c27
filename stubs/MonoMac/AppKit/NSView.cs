// Stands in for MonoMac.AppKit.NSView: a view, placed in a window.
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSView", true)]
	public class NSView : NSResponder
	{
		public NSWindow Window { get; set; }
	}
}

// Stands in for MonoMac.AppKit.NSCursor: a mouse cursor (a type only).
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSCursor", true)]
	public class NSCursor : NSObject
	{
	}
}

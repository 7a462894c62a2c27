// Stands in for MonoMac.Foundation.NSAttributedString: a string with attributes (a type only).
namespace MonoMac.Foundation
{
	[Register ("NSAttributedString", true)]
	public class NSAttributedString : NSObject
	{
	}
}

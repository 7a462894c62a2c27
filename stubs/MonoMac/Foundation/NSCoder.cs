// Stands in for MonoMac.Foundation.NSCoder: the archive an object is initialized from (a type only).
namespace MonoMac.Foundation
{
	[Register ("NSCoder", true)]
	public class NSCoder : NSObject
	{
	}
}

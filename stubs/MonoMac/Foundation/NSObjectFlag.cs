// Stands in for MonoMac.Foundation.NSObjectFlag: picks the NSObject constructor that allocates without init.
namespace MonoMac.Foundation
{
	public sealed class NSObjectFlag
	{
		public static readonly NSObjectFlag Empty = null;

		NSObjectFlag ()
		{
		}
	}
}

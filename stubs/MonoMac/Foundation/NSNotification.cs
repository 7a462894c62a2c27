// Stands in for MonoMac.Foundation.NSNotification: a posted notification's name, sender and user info.
namespace MonoMac.Foundation
{
	[Register ("NSNotification", true)]
	public class NSNotification : NSObject
	{
		internal NSNotification (NSString name, NSObject obj, NSDictionary userInfo)
		{
			Name = name;
			Object = obj;
			UserInfo = userInfo;
		}

		public NSString Name { get; private set; }

		public NSObject Object { get; private set; }

		public NSDictionary UserInfo { get; private set; }
	}
}

// Stands in for MonoMac.Foundation.NSFileHandle: the read end of a pipe, read at once or in the background with a notification.
using System;
using System.Threading;

namespace MonoMac.Foundation
{
	[Register ("NSFileHandle", true)]
	public class NSFileHandle : NSObject
	{
		static readonly NSString readCompletionNotification = new NSString ("NSFileHandleReadCompletionNotification");
		static readonly NSString dataItem = new NSString ("NSFileHandleNotificationDataItem");
		readonly NSPipe pipe;

		internal NSFileHandle (NSPipe pipe)
		{
			this.pipe = pipe;
		}

		public static NSString ReadCompletionNotification {
			get { return readCompletionNotification; }
		}

		public NSData AvailableData ()
		{
			return new NSData (pipe.Read ());
		}

		// The bytes are taken when the notification is delivered, so that reads and the notifications of the loop keep their order.
		public void ReadInBackground ()
		{
			var thread = new Thread (() => {
				pipe.WaitReadable ();
				NotificationLoop.Post (() => {
					byte[] data;
					if (!pipe.TryRead (out data)) {
						ReadInBackground ();
						return;
					}
					var userInfo = new NSMutableDictionary ();
					userInfo.SetValueForKey (new NSData (data), dataItem);
					NSNotificationCenter.DefaultCenter.Post (readCompletionNotification, this, userInfo);
				});
			});
			thread.IsBackground = true;
			thread.Start ();
		}
	}
}

// Stands in for MonoMac.AppKit.NSWorkspace: its notification center tells, on the main thread, when this process's parent application ends.
using System;
using System.IO;
using System.Threading;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSWorkspace", true)]
	public class NSWorkspace : NSObject
	{
		static readonly NSWorkspace sharedWorkspace = new NSWorkspace ();
		readonly WorkspaceNotificationCenter notificationCenter = new WorkspaceNotificationCenter ();

		public static NSWorkspace SharedWorkspace {
			get { return sharedWorkspace; }
		}

		public NSNotificationCenter NotificationCenter {
			get { return notificationCenter; }
		}

		class WorkspaceNotificationCenter : NSNotificationCenter
		{
			static readonly NSString didTerminate = new NSString ("NSWorkspaceDidTerminateApplicationNotification");
			Thread watcher;

			internal override void ObserverAdded (NSString name)
			{
				lock (this) {
					// Unlike the real workspace, which reports any application ending, this stub
					// only watches its parent process, polling /proc every 200 ms.
					if (watcher != null || !didTerminate.Equals (name))
						return;
					int parent = ParentProcessId ();
					watcher = new Thread (() => {
						while (ParentProcessId () == parent)
							Thread.Sleep (200);
						var userInfo = new NSMutableDictionary ();
						userInfo.SetValueForKey (NSNumber.FromInt32 (parent), new NSString ("NSApplicationProcessIdentifier"));
						MainLoop.Post (() => Post (didTerminate, sharedWorkspace, userInfo));
					});
					watcher.IsBackground = true;
					watcher.Start ();
				}
			}

			static int ParentProcessId ()
			{
				// /proc/self/stat: "pid (comm) state ppid ..."
				string stat = File.ReadAllText ("/proc/self/stat");
				return int.Parse (stat.Substring (stat.LastIndexOf (')') + 2).Split (' ') [1]);
			}
		}
	}
}

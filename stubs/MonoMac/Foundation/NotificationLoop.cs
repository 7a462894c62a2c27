// Stands in for the run loop that delivers a file handle's and a task's notifications: one thread, one notification at a time, in the order they happened.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace MonoMac.Foundation
{
	static class NotificationLoop
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action> ();
		static Thread thread;

		internal static void Post (Action action)
		{
			lock (queue) {
				if (thread == null) {
					thread = new Thread (Run) { IsBackground = true, Name = "NotificationLoop" };
					thread.Start ();
				}
			}
			queue.Add (action);
		}

		static void Run ()
		{
			foreach (var action in queue.GetConsumingEnumerable ()) {
				try {
					action ();
				} catch (Exception e) {
					Console.Error.WriteLine (e);
				}
			}
		}
	}
}

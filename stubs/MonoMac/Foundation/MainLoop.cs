// Stands in for the main thread's run loop: work queued for the main thread runs there until the application terminates.
using System;
using System.Collections.Concurrent;

namespace MonoMac.Foundation
{
	static class MainLoop
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action> ();

		internal static void Post (Action action)
		{
			try {
				queue.Add (action);
			} catch (InvalidOperationException) {
				// the loop has ended: the application is terminating
			}
		}

		internal static void Run ()
		{
			foreach (var action in queue.GetConsumingEnumerable ())
				action ();
		}

		internal static void Stop ()
		{
			queue.CompleteAdding ();
		}
	}
}

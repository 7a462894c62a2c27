/*
 * Gives IDs 1, 2, 3 and on from one counter that Interlocked increments atomically across threads.
 */
using System.Threading;

namespace VelvaLix
{
	internal static class DaldevelID
	{
		private static int lastID;

		public static uint NewID()
		{
			return (uint)Interlocked.Increment(ref lastID);
		}
	}
}

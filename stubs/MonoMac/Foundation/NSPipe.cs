// Stands in for MonoMac.Foundation.NSPipe: a one-way byte channel; its writers are the streams of a launched task.
using System;
using System.Collections.Generic;
using System.Threading;

namespace MonoMac.Foundation
{
	[Register ("NSPipe", true)]
	public class NSPipe : NSObject
	{
		readonly Queue<byte[]> chunks = new Queue<byte[]> ();
		int writers;
		bool opened;

		NSPipe ()
		{
			ReadHandle = new NSFileHandle (this);
		}

		public static NSPipe Create ()
		{
			return new NSPipe ();
		}

		public NSFileHandle ReadHandle { get; private set; }

		internal void OpenWriter ()
		{
			lock (chunks) {
				writers++;
				opened = true;
			}
		}

		internal void Write (byte[] data)
		{
			lock (chunks) {
				chunks.Enqueue (data);
				Monitor.PulseAll (chunks);
			}
		}

		internal void CloseWriter ()
		{
			lock (chunks) {
				writers--;
				Monitor.PulseAll (chunks);
			}
		}

		// Blocks until bytes are there; an empty array at end of file.
		internal byte[] Read ()
		{
			lock (chunks) {
				WaitReadable ();
				return chunks.Count > 0 ? chunks.Dequeue () : new byte [0];
			}
		}

		// Blocks until bytes are there or the end of file is reached.
		internal void WaitReadable ()
		{
			lock (chunks)
				while (chunks.Count == 0 && !(opened && writers == 0))
					Monitor.Wait (chunks);
		}

		// What Read would give now, without waiting.
		internal bool TryRead (out byte[] data)
		{
			lock (chunks) {
				data = chunks.Count > 0 ? chunks.Dequeue () : (opened && writers == 0 ? new byte [0] : null);
				return data != null;
			}
		}
	}
}

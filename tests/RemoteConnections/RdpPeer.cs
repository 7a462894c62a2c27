using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Daldevel.RemoteConnections;
using Xunit;

namespace Tests.RemoteConnections
{
	/// <summary>
	///     Plays the RDP server on 127.0.0.1: accepts the session's connection and reads and writes its text lines.
	/// </summary>
	public sealed class RdpPeer : IDisposable
	{
		/// <summary>
		/// One limit for every wait, so a broken session fails a test instead of hanging it.
		/// </summary>
		public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

		/// <summary>
		/// Port 0: the system picks a free loopback port.
		/// </summary>
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		private TcpClient client;
		private StreamReader reader;

		public RdpPeer()
		{
			this.listener.Start();
		}

		public uint Port
		{
			get { return (uint)((IPEndPoint)this.listener.LocalEndpoint).Port; }
		}

		public void Accept()
		{
			Task<TcpClient> accept = this.listener.AcceptTcpClientAsync();
			Assert.True(accept.Wait(Timeout), "the session did not connect");
			this.client = accept.Result;
			// Makes ReadLine throw after 15 s instead of blocking forever.
			this.client.GetStream().ReadTimeout = (int)Timeout.TotalMilliseconds;
			this.reader = new StreamReader(this.client.GetStream(), new UTF8Encoding(false));
		}

		public string ReadLine()
		{
			// Returns null once the session has closed its end.
			return this.reader.ReadLine();
		}

		public void WriteLine(string text)
		{
			// "\n" ends each line, as the session expects.
			byte[] bytes = Encoding.UTF8.GetBytes(text + "\n");
			this.client.GetStream().Write(bytes, 0, bytes.Length);
		}

		public void CloseConnection()
		{
			this.client.Close();
		}

		public void Dispose()
		{
			// Accept may never have run.
			if (this.client != null)
			{
				this.client.Close();
			}

			this.listener.Stop();
		}

		public static T Wait<T>(Task<T> task)
		{
			// The assert fails on time-out; Result then rethrows whatever the task failed with.
			Assert.True(task.Wait(Timeout), "timed out");
			return task.Result;
		}

		/// <summary>
		///     Checks pixels of the frame that the DaldevelRDP stand-in paints (BGRA: x, y, x ^ y, opaque).
		/// </summary>
		public static void AssertPainted(IMemoryBuffer buffer, int width, int height)
		{
			// Four bytes per pixel, no padding: 102 × 76 × 4 = 31008 bytes.
			Assert.Equal(width * height * 4, buffer.Size);
			int[][] points = { new[] { 0, 0 }, new[] { 37, 50 }, new[] { width - 1, height - 1 } };

			foreach (int[] point in points)
			{
				int x = point[0], y = point[1];
				byte[] pixel = new byte[4];
				// Rows follow each other directly; for (37, 50) at width 102 the offset is (50 ×
				// 102 + 37) × 4 = 20548.
				Marshal.Copy(buffer.Handle + (y * width + x) * 4, pixel, 0, 4);
				// Values are cut to a byte: at (37, 50) the third byte is 37 ^ 50 = 23; at (101,
				// 75), 101 ^ 75 = 46.
				Assert.Equal(new[] { (byte)x, (byte)y, (byte)(x ^ y), (byte)0xFF }, pixel);
			}
		}
	}

	// The sandboxed tests find their helper among this process's children: no other test may start one meanwhile.
	[CollectionDefinition("RemoteConnections", DisableParallelization = true)]
	public class RemoteConnectionsCollection
	{
	}
}

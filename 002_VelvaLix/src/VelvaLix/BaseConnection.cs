using VelvaLix.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace VelvaLix
{
	/// <summary>
	///     One TCP connection to a peer: sends messages, reads the peer's on its own thread, and hands each
	///     result to the call that waits for it.
	/// </summary>
	internal class BaseConnection
	{
		private readonly TcpClient tcpClient;
		private readonly NetworkStream stream;
		private readonly object sendLock = new object();
		/// <summary>
		/// Calls awaiting a result, keyed by call ID. This dictionary is also the lock that guards
		/// closed.
		/// </summary>
		private readonly Dictionary<uint, TaskCompletionSource<RpcResultMessage>> pendingResults = new Dictionary<uint, TaskCompletionSource<RpcResultMessage>>();
		/// <summary>
		/// Set only by FailPending, under the pendingResults lock. Once set, every new wait fails
		/// at once.
		/// </summary>
		private bool closed;
		/// <summary>
		/// Set by Stop so that the read loop's end is neither logged as an error nor raised as
		/// OnLost.
		/// </summary>
		private bool stopped;

		public BaseConnection(TcpClient tcpClient)
		{
			this.tcpClient = tcpClient;
			// Each frame goes out at once instead of being held back to merge with later writes.
			this.tcpClient.NoDelay = true;
			this.stream = tcpClient.GetStream();
			this.Description = tcpClient.Client.RemoteEndPoint?.ToString();
		}

		public Logger Logger { get; set; }

		private string Description { get; }

		/// <summary>
		///     A call or register message from the peer.
		/// </summary>
		public event Action<BaseConnection, RpcMessage> OnMessage;

		/// <summary>
		///     The peer went away (not raised after Stop).
		/// </summary>
		public event Action<BaseConnection> OnLost;

		/// <summary>
		///     Starts reading the peer's messages.
		/// </summary>
		public void Start()
		{
			Thread thread = new Thread(this.ReadLoop) { IsBackground = true, Name = "VelvaLix " + this.Description };
			thread.Start();
		}

		public void Send(RpcMessage message)
		{
			byte[] frame = message.ToFrame();

			// The lock keeps frames from concurrent senders from interleaving on the stream.
			lock (this.sendLock)
			{
				this.stream.Write(frame, 0, frame.Length);
				this.stream.Flush();
			}
		}

		/// <summary>
		///     The result of the call <paramref name="callID"/>. Fails when the connection closes, or when no
		///     result came within BaseConnectionSettings.CallTimeout.
		/// </summary>
		public Task<RpcResultMessage> InterceptResultMessageAsync(uint callID)
		{
			TaskCompletionSource<RpcResultMessage> completion = new TaskCompletionSource<RpcResultMessage>(TaskCreationOptions.RunContinuationsAsynchronously);

			lock (this.pendingResults)
			{
				if (this.closed)
				{
					completion.SetException(new IOException($"Connection to {this.Description} is closed"));
					return completion.Task;
				}

				// A second wait for the same call ID replaces the first, and the first's task then
				// never receives this result.
				this.pendingResults[callID] = completion;
			}

			int timeout = BaseConnectionSettings.CallTimeout;
			if (timeout > 0)
			{
				// The timer removes the entry before failing the task, so a result that arrives
				// later finds no entry and is dropped.
				CancellationTokenSource timer = new CancellationTokenSource(timeout);
				timer.Token.Register(() =>
				{
					this.RemovePending(callID);
					completion.TrySetException(new TimeoutException($"No result for call {callID} within {timeout} ms"));
				});
				// Disposing the source on completion ends the timer, whether the call got a
				// result, an error or the timeout.
				completion.Task.ContinueWith(t => timer.Dispose(), TaskContinuationOptions.ExecuteSynchronously);
			}

			return completion.Task;
		}

		public void Stop()
		{
			this.stopped = true;

			try
			{
				// Shutdown sends the peer its end of stream at once and wakes this side's reading thread.
				this.tcpClient.Client.Shutdown(SocketShutdown.Both);
			}
			catch (Exception)
			{
			}

			this.tcpClient.Close();
			this.FailPending();
		}

		public override string ToString()
		{
			return this.Description;
		}

		private void ReadLoop()
		{
			try
			{
				byte[] header = new byte[4];
				while (this.ReadExactly(header))
				{
					// The body grows as its bytes come, not at once to the length that the peer announces.
					int length = BitConverter.ToInt32(header, 0);
					// For an announced 100000 bytes, the body starts at 4096 bytes and doubles to
					// 8192, 16384, 32768 and 65536, then reaches 100000. A negative length throws
					// here, and the catch below ends the connection.
					byte[] body = new byte[Math.Min(length, 4096)];
					bool complete = this.ReadExactly(body);
					while (complete && body.Length < length)
					{
						int offset = body.Length;
						Array.Resize(ref body, (int)Math.Min(length, 2L * offset));
						complete = this.ReadExactly(body, offset);
					}

					if (!complete)
					{
						break;
					}

					RpcMessage message = RpcMessage.FromBody(body);
					RpcResultMessage result = message as RpcResultMessage;

					if (result != null)
					{
						// A result whose call timed out or was never awaited finds no entry and is
						// dropped.
						this.RemovePending(result.CallID)?.TrySetResult(result);
					}
					else
					{
						// Handlers run on this reading thread, so the next frame is read only
						// after they return.
						this.OnMessage?.Invoke(this, message);
					}
				}
			}
			catch (Exception e)
			{
				if (!this.stopped)
				{
					this.Logger?.Log($"Connection to {this.Description} failed: {e.Message}", LogFlags.Error);
				}
			}

			// Reached both on the end of the stream and on failure. Every pending call then fails
			// with an IOException.
			this.tcpClient.Close();
			this.FailPending();

			if (!this.stopped)
			{
				this.Logger?.Log($"Connection to {this.Description} lost", LogFlags.Trace);
				this.OnLost?.Invoke(this);
			}
		}

		private bool ReadExactly(byte[] buffer, int offset = 0)
		{
			while (offset < buffer.Length)
			{
				// Read returns 0 when the peer closes the connection, whether between frames or
				// partway through one.
				int read = this.stream.Read(buffer, offset, buffer.Length - offset);
				if (read <= 0)
				{
					return false;
				}

				offset += read;
			}

			return true;
		}

		private TaskCompletionSource<RpcResultMessage> RemovePending(uint callID)
		{
			lock (this.pendingResults)
			{
				TaskCompletionSource<RpcResultMessage> completion;
				if (this.pendingResults.TryGetValue(callID, out completion))
				{
					this.pendingResults.Remove(callID);
				}

				return completion;
			}
		}

		private void FailPending()
		{
			List<TaskCompletionSource<RpcResultMessage>> pending;

			lock (this.pendingResults)
			{
				this.closed = true;
				pending = new List<TaskCompletionSource<RpcResultMessage>>(this.pendingResults.Values);
				this.pendingResults.Clear();
			}

			foreach (TaskCompletionSource<RpcResultMessage> completion in pending)
			{
				completion.TrySetException(new IOException($"Connection to {this.Description} closed"));
			}
		}
	}
}

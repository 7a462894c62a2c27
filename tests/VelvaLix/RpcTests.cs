/*
 * Exercises RpcServer and RpcClient on loopback. Both proxy kinds make nested calls in each
 * direction through CallBothWays; other tests cover connection events at both ends, ref arguments
 * and set-only properties, a peer that sends no RPC data, and calls that fail because the callee
 * throws, stays silent past the timeout or has disconnected.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using VelvaLix;
using Xunit;

namespace Tests.VelvaLix
{
	[Collection("VelvaLix")]
	public class RpcTests
	{
		public RpcTests()
		{
			// xUnit builds a new instance for each test, so every test starts from 10000 ms even
			// after one lowers it.
			BaseConnectionSettings.CallTimeout = 10000;
		}

		[Fact]
		public void ReadyProxyClassesCallEachSideFromTheOther()
		{
			CallBothWays(client => client.CreateProxy<ViewerProxy>(), server => server.CreateProxy<SessionProxy>(null));
		}

		[Fact]
		public void InterfaceProxiesCompiledAtRunTimeCallEachSideFromTheOther()
		{
			CallBothWays(client => client.CreateProxy<IViewer>(), server => server.CreateProxy<ISession>());
		}

		[Fact]
		public void ConnectionAndDisconnectionAreRaisedAtBothEnds()
		{
			var server = new RpcServer(IPAddress.Loopback, 0);
			var connected = new TaskCompletionSource<uint>();
			var disconnected = new TaskCompletionSource<uint>();
			server.OnConnection += id => connected.TrySetResult(id);
			server.OnDisconnection += id => disconnected.TrySetResult(id);

			var first = new RpcClient("127.0.0.1", server.Port);
			// The id given to OnConnection comes back in OnDisconnection when that client closes.
			uint firstID = Wait(connected.Task, "OnConnection");
			first.Close();
			Assert.Equal(firstID, Wait(disconnected.Task, "server OnDisconnection"));

			connected = new TaskCompletionSource<uint>();
			var second = new RpcClient("localhost", server.Port);
			Wait(connected.Task, "OnConnection");
			var lost = new TaskCompletionSource<RpcClient>();
			second.OnDisconnection += client => lost.TrySetResult(client);
			int port = server.Port;
			server.Close();
			Assert.Same(second, Wait(lost.Task, "client OnDisconnection"));
			// After Close nothing listens on the old port, so connecting fails.
			Assert.ThrowsAny<SocketException>(() => new RpcClient("127.0.0.1", port));
		}

		[Fact]
		public void CompiledProxiesPassRefArgumentsAndSetOnlyProperties()
		{
			var server = new RpcServer(IPAddress.Loopback, 0);
			server.RegisterCallee(new Counter());
			var client = new RpcClient("127.0.0.1", server.Port);
			try
			{
				ICounter counter = client.CreateProxy<ICounter>();
				counter.Step = 2;
				int total = 40;
				counter.Add(ref total);
				// 40 plus the step of 2 gives 42 only if the ref value travelled out and back.
				Assert.Equal(42, total);
			}
			finally
			{
				client.Close();
				server.Close();
			}
		}

		[Fact]
		public void ALengthThatAStrayPeerSeemsToAnnounceTakesNoMemory()
		{
			var server = new RpcServer(IPAddress.Loopback, 0);
			var disconnected = new TaskCompletionSource<uint>();
			server.OnDisconnection += id => disconnected.TrySetResult(id);
			// Forcing a collection first keeps already freeable garbage out of the baseline.
			long before = GC.GetTotalMemory(true);
			using (var peer = new TcpClient("127.0.0.1", server.Port))
			{
				byte[] request = Encoding.ASCII.GetBytes("GET / HTTP/1.0\r\n\r\n"); // "GET " reads as 542393671 bytes
				peer.GetStream().Write(request, 0, request.Length);
			}

			Wait(disconnected.Task, "OnDisconnection");
			// Growth must stay below 64 MiB (64 << 20 bytes), far under the length the request
			// seems to announce.
			Assert.InRange(GC.GetTotalMemory(false) - before, long.MinValue, 64 << 20);
			server.Close();
		}

		[Fact]
		public void CallsFailWhenThePeerIsGoneOrSilentOrTheCalleeThrows()
		{
			BaseConnectionSettings.CallTimeout = 1000;
			var viewer = new Viewer();
			var server = new RpcServer(IPAddress.Loopback, 0);
			server.RegisterCallee(viewer);
			var disconnected = new TaskCompletionSource<uint>();
			server.OnDisconnection += id => disconnected.TrySetResult(id);
			var client = new RpcClient("127.0.0.1", server.Port);
			client.RegisterCallee(new Session(() => null));
			IViewer remoteViewer = client.CreateProxy<IViewer>();

			// The callee's exception comes back as InvalidOperationException whose message holds
			// its type and text.
			var error = Assert.Throws<InvalidOperationException>(() => remoteViewer.OnFreeCursor(0));
			Assert.Contains("ArgumentException: no cursor 0", error.Message);

			viewer.Gate.Reset();
			var watch = Stopwatch.StartNew();
			// With the gate closed the callee blocks, so the call must end in a TimeoutException
			// after about the 1000 ms timeout, within 900 to 5000 ms.
			var call = Task.Run(() => remoteViewer.OnFreeCursor(1));
			Assert.True(((IAsyncResult)call).AsyncWaitHandle.WaitOne(5000), "the call hung");
			Assert.IsType<TimeoutException>(call.Exception.Flatten().InnerException);
			Assert.InRange(watch.ElapsedMilliseconds, 900, 5000);
			// Reopening the gate frees the server thread still blocked in OnFreeCursor.
			viewer.Gate.Set();

			ISession remoteSession = server.CreateProxy<SessionProxy>(null);
			client.Close();
			Wait(disconnected.Task, "server OnDisconnection");
			watch.Restart();
			int attempts;
			long ticket;
			Assert.ThrowsAny<InvalidCastException>(() => remoteSession.Connect("rdp.example", out attempts, out ticket));
			Assert.ThrowsAny<InvalidCastException>(() => remoteViewer.OnFreeCursor(1));
			// Both calls fail within 1000 ms, without waiting for the call timeout.
			Assert.InRange(watch.ElapsedMilliseconds, 0, 1000);
			server.Close();
		}

		/// <summary>
		/// The server serves a Viewer and the client a Session whose viewer is a proxy back to the
		/// server. Calling Connect from the server thus reaches the client, which calls the server
		/// twice before answering.
		/// </summary>
		private static void CallBothWays(Func<RpcClient, IViewer> viewerProxy, Func<RpcServer, ISession> sessionProxy)
		{
			var server = new RpcServer(IPAddress.Loopback, 0);
			server.RegisterCallee(new Viewer());
			var connected = new TaskCompletionSource<uint>();
			server.OnConnection += id => connected.TrySetResult(id);
			var client = new RpcClient("127.0.0.1", server.Port);
			client.RegisterCallee(new Session(() => viewerProxy(client)));
			Wait(connected.Task, "OnConnection");

			try
			{
				ISession session = sessionProxy(server);
				// 4000000000 exceeds int.MaxValue, so this checks that a uint survives the round
				// trip.
				session.Port = 4000000000;
				Assert.Equal(4000000000u, session.Port);

				int attempts;
				long ticket;
				Assert.True(session.Connect("rdp.example", out attempts, out ticket));
				Assert.Equal(-3, attempts);
				// Equals -(4000000000 × 1000) from the nested OnFreeCursor call with the port as
				// id.
				Assert.Equal(-4000000000000L, ticket);

				string username, password;
				bool remember;
				// A direct call from client to server returns all three out values.
				Assert.True(viewerProxy(client).OnAuthentication(out username, out password, out remember));
				Assert.Equal(new object[] { "alice", "s3cret", true }, new object[] { username, password, remember });
			}
			finally
			{
				server.Close();
				client.Close();
			}
		}

		private static T Wait<T>(Task<T> task, string what)
		{
			Assert.True(task.Wait(10000), what + " not raised");
			return task.Result;
		}
	}

	// CallTimeout is one setting for the whole process: tests that change it run alone.
	[CollectionDefinition("VelvaLix", DisableParallelization = true)]
	public class VelvaLixCollection
	{
	}
}

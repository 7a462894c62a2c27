/*
 * Tests AmtProxy and WSMan against an AmtDevice run in the test process, which accepts the user
 * admin with one password. The collection fixture starts that device once for all tests and stops
 * it after the last one. Tests that depend on the device's EnabledState set it first, because an
 * earlier test may have changed it. The proxy tests open a TCP client on the proxy's port and wait
 * for OnDisconnection with a ten-second limit, so a session that never ends fails the test instead
 * of blocking it.
 */
using System;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Daldevel.AMT;
using Xunit;

namespace Tests.AMT
{
	public class AmtDeviceFixture : IDisposable
	{
		public AmtDeviceFixture()
		{
			Device = new AmtDevice.AmtDevice("admin", "P@ssw0rd");
			Device.Start();
		}

		public AmtDevice.AmtDevice Device { get; private set; }

		public void Dispose()
		{
			Device.Stop();
		}
	}

	// The device listens on AMT's fixed ports: these tests share one device and run alone, one after the other.
	[CollectionDefinition("AMT", DisableParallelization = true)]
	public class AmtCollection : ICollectionFixture<AmtDeviceFixture>
	{
	}

	[Collection("AMT")]
	public class AmtProxyTests
	{
		private readonly AmtDevice.AmtDevice device;

		public AmtProxyTests(AmtDeviceFixture fixture)
		{
			device = fixture.Device;
		}

		private static AmtConfiguration Configuration(string password)
		{
			return new AmtConfiguration("127.0.0.1", "admin", password.ToSecureString(), false);
		}

		/// <summary>
		/// Loops because one NetworkStream.Read may return fewer bytes than asked for. The bytes
		/// are then decoded as ASCII, which suits the protocol text these tests expect.
		/// </summary>
		private static string Read(NetworkStream stream, int count)
		{
			var buffer = new byte[count];
			var read = 0;
			while (read < count)
			{
				read += stream.Read(buffer, read, count - read);
			}
			return Encoding.ASCII.GetString(buffer);
		}

		[Fact]
		public void ProxyEnablesRedirectionForwardsKvmDataAndRestoresTheStateOnStop()
		{
			// EnabledState is 3 before Start and 2 after it, which shows Start switched
			// redirection on; the check after the session shows Stop put 3 back.
			device.EnabledState = 3;
			var proxy = new AmtProxy(Configuration("P@ssw0rd"));
			var disconnected = new ManualResetEventSlim();
			proxy.OnDisconnection += p => disconnected.Set();
			proxy.Start();
			Assert.Equal(2, device.EnabledState);

			using (var client = new TcpClient("127.0.0.1", proxy.ProxyPort))
			{
				var stream = client.GetStream();
				// Ten seconds bound each read, so a proxy that never forwards data fails the test
				// instead of hanging it.
				stream.ReadTimeout = 10000;
				// These twelve bytes are the RFB protocol version greeting, so the proxy has
				// reached the KVM side and relayed its first message; the "hello" that follows
				// must come back through the same path.
				Assert.Equal("RFB 003.008\n", Read(stream, 12));
				stream.Write(Encoding.ASCII.GetBytes("hello"), 0, 5);
				Assert.Equal("hello", Read(stream, 5));

				// Stop is called while the client is still open, so the disconnection has to come
				// from the proxy and not from the client closing.
				proxy.Stop();
				Assert.True(disconnected.Wait(10000));
			}
			Assert.Equal(3, device.EnabledState);
		}

		[Fact]
		public void WrongPasswordEndsTheSessionWithTheLoggedReasons()
		{
			var proxy = new AmtProxy(Configuration("wrong"));
			var logs = new ConcurrentQueue<string>();
			var disconnected = new ManualResetEventSlim();
			proxy.OnLog += logs.Enqueue;
			proxy.OnDisconnection += p => disconnected.Set();
			proxy.Start();

			using (new TcpClient("127.0.0.1", proxy.ProxyPort))
			{
				Assert.True(disconnected.Wait(10000));
			}
			proxy.Stop();
			// The order of the two log lines is checked as well as their text.
			Assert.Equal(new[] { "Couldn't authenticate using Digest v2", "Failed to authenticate with server" }, logs.ToArray());
		}

		[Fact]
		public void StopBeforeAnyClientOpensNoKvmConnection()
		{
			var proxy = new AmtProxy(Configuration("P@ssw0rd"));
			proxy.Start();
			proxy.Stop();
			// The pause lets any connection that the pending accept might open show up before the
			// TCP connection table is read.
			Thread.Sleep(500);

			// The pending accept ends with the listener: nothing reaches the device, nothing throws on a pool thread.
			Assert.DoesNotContain(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(),
				c => c.RemoteEndPoint.Port == 16994 && c.State == TcpState.Established);
		}

		[Fact]
		public void WsmanReadsAndChangesTheRedirectionState()
		{
			device.EnabledState = 2;
			var configuration = Configuration("P@ssw0rd");
			Assert.Equal(RemoteDesktopState.Enabled, WSMan.GetRemoteDesktopState(configuration));

			// Both the device's field and the WSMan answer are read back, so the change is checked
			// on each side.
			WSMan.RequestRemoteDesktopStateChange(configuration, RemoteDesktopState.Disabled);
			Assert.Equal(3, device.EnabledState);
			Assert.Equal(RemoteDesktopState.Disabled, WSMan.GetRemoteDesktopState(configuration));

			// The device refuses other credentials: the state is then unknown.
			Assert.Equal(RemoteDesktopState.EnabledOffline, WSMan.GetRemoteDesktopState(Configuration("wrong")));
		}
	}
}

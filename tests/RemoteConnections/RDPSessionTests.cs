/*
 * Drives RDPSession against an RdpPeer that reads and writes text lines on loopback. The main test
 * follows one session from Connect through the handshake line, the first painted region, keyboard,
 * Unicode, mouse and clipboard lines and server clipboard text, to the loss raised when the peer
 * closes. Other tests cover a refused connection, the virtual key lookup, and Disconnect waiting
 * for a callback running inside CheckEventHandles before it frees the frame.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Daldevel.RemoteConnections;
using Xunit;

namespace Tests.RemoteConnections
{
	[Collection("RemoteConnections")]
	public class RDPSessionTests
	{
		[Fact]
		public void SessionPaintsTheFrameCarriesInputAndClipboardAndReportsTheLostConnection()
		{
			using (var peer = new RdpPeer())
			{
				var session = new RDPSession { Host = "127.0.0.1", Port = peer.Port, Width = 101, Height = 75, Username = "alice", Domain = "LAB" };
				// The size 101 by 75 is read back as 102 by 76, and the handshake line and the
				// painted frame both use 102 by 76.
				Assert.Equal(102, session.Width);
				Assert.Equal(76, session.Height);

				var region = new TaskCompletionSource<int[]>();
				var clipboard = new TaskCompletionSource<string>();
				var lost = new TaskCompletionSource<bool>();
				session.OnRegionUpdated = (x, y, width, height) => region.TrySetResult(new[] { x, y, width, height });
				session.OnServerClipboard = text => clipboard.TrySetResult(text);
				session.OnConnectionLost = () => lost.TrySetResult(true);

				Assert.True(session.Connect());
				// Connect has already returned before Accept runs; the listener's backlog holds
				// the connection until then.
				peer.Accept();
				Assert.Equal("HELLO user=alice domain=LAB size=102x76 depth=0", peer.ReadLine());

				session.StartUpdateProcess();
				// The first region reported covers the whole 102 by 76 frame.
				Assert.Equal(new[] { 0, 0, 102, 76 }, RdpPeer.Wait(region.Task));
				RdpPeer.AssertPainted(session.MemoryBuffer, 102, 76);

				session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, 0x1E);
				// The down flag arrives as 16384 and scan code 0x1E as 30.
				Assert.Equal("KEY 16384 30", peer.ReadLine());
				session.SendUnicodeKeyboardInput('é');
				// The character goes over as its code point, 233.
				Assert.Equal("UNICODE 233", peer.ReadLine());
				session.SendMouseInput(RDPConstants.PTRFLAGS_MOVE, 10, 20);
				Assert.Equal("MOUSE 2048 10 20", peer.ReadLine());
				session.SendClipboard("copied", 6);
				Assert.Equal("CLIPBOARD copied", peer.ReadLine());

				peer.WriteLine("from the server");
				Assert.Equal("from the server", RdpPeer.Wait(clipboard.Task));

				peer.CloseConnection();
				Assert.True(RdpPeer.Wait(lost.Task));
			}
		}

		[Fact]
		public void ConnectFailsWhereNothingListens()
		{
			var session = new RDPSession { Host = "127.0.0.1", Port = (uint)Ports.Free(), Width = 64, Height = 48 };
			Assert.False(session.Connect());
		}

		[Fact]
		public void OnlyLatinLettersAndDigitsHaveTheirOwnVirtualKey()
		{
			VirtualKeyCode code;
			Assert.True(NativeRDP.TryGetVirtualKeyCodeFromChar('a', out code));
			Assert.Equal(0x41, (int)code);
			Assert.False(NativeRDP.TryGetVirtualKeyCodeFromChar('é', out code));
		}

		[Fact]
		public void DisconnectKeepsTheFrameWhileTheUpdateIsInsideCheckEventHandles()
		{
			using (var peer = new RdpPeer())
			{
				var session = new RDPSession { Host = "127.0.0.1", Port = peer.Port, Width = 64, Height = 48 };
				var inside = new TaskCompletionSource<string>();
				var leave = new ManualResetEventSlim();
				session.OnServerClipboard = text =>
				{
					inside.TrySetResult(text);
					leave.Wait();
				};

				Assert.True(session.Connect());
				peer.Accept();
				session.StartUpdateProcess();
				peer.WriteLine("pasted");
				Assert.Equal("pasted", RdpPeer.Wait(inside.Task));

				// The clipboard callback runs inside CheckEventHandles.
				var disconnect = new Thread(() => session.Disconnect());
				disconnect.Start();
				// Disconnect is still blocked after 500 ms while the callback waits, and the frame
				// buffer is still allocated.
				Assert.False(disconnect.Join(500));
				Assert.NotEqual(IntPtr.Zero, session.MemoryBuffer.Handle);
				leave.Set();
				Assert.True(disconnect.Join(RdpPeer.Timeout));
				// Once the callback returns, Disconnect finishes and the buffer handle is zero.
				Assert.Equal(IntPtr.Zero, session.MemoryBuffer.Handle);
			}
		}
	}
}

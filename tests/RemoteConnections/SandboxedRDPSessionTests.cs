/*
 * Runs SandboxedRDPSession, which starts a FreeRDPSandboxed helper process when it is constructed,
 * against an RdpPeer on loopback. Each test finds that helper through /proc before driving the
 * session, and kills it in a finally block if it is still running. They check that the helper's
 * frame is readable from this process, that input and clipboard cross as text lines, that a
 * requested Disconnect ends the helper without a lost connection, and that a closing peer, a
 * reconnect or a killed helper each raise OnConnectionLost.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Daldevel.RemoteConnections;
using Xunit;

namespace Tests.RemoteConnections
{
	[Collection("RemoteConnections")]
	public class SandboxedRDPSessionTests
	{
		// The build lays FreeRDPSandboxed.app (and the helper's assemblies) beside the tests.
		private static readonly string HelperFolder = AppDomain.CurrentDomain.BaseDirectory;

		[Fact]
		public void HelperRunsTheSessionAndSharesItsFrame()
		{
			using (var peer = new RdpPeer())
			{
				var session = new SandboxedRDPSession(HelperFolder);
				Assert.True(session.Launched);
				// FindHelper must run after the constructor, since the helper is started by it.
				Process helper = FindHelper();

				try
				{
					session.Host = "127.0.0.1";
					session.Port = peer.Port;
					session.Width = 101;
					session.Height = 75;
					session.Username = "bob";
					Assert.Equal(102, session.Width);
					Assert.Equal("bob", session.Username);

					int losses = 0;
					session.OnConnectionLost = () => losses++;
					var region = new TaskCompletionSource<int[]>();
					var clipboard = new TaskCompletionSource<string>();
					session.OnRegionUpdated = (x, y, width, height) => region.TrySetResult(new[] { x, y, width, height });
					session.OnServerClipboard = text => clipboard.TrySetResult(text);

					Assert.True(session.Connect());
					peer.Accept();
					// No Domain was set, so the handshake carries an empty one.
					Assert.Equal("HELLO user=bob domain= size=102x76 depth=0", peer.ReadLine());

					session.StartUpdateProcess();
					Assert.Equal(new[] { 0, 0, 102, 76 }, RdpPeer.Wait(region.Task));
					RdpPeer.AssertPainted(session.MemoryBuffer, 102, 76);

					session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x1E);
					Assert.Equal("KEY 32768 30", peer.ReadLine());
					session.SendMouseInput(RDPConstants.PTRFLAGS_LBUTTON | RDPConstants.PTRFLAGS_DOWN, 5, 6);
					// The left-button and down flags arrive combined as 36864.
					Assert.Equal("MOUSE 36864 5 6", peer.ReadLine());
					peer.WriteLine("pasted");
					Assert.Equal("pasted", RdpPeer.Wait(clipboard.Task));

					session.Disconnect();
					Assert.True(helper.WaitForExit((int)RdpPeer.Timeout.TotalMilliseconds), "the helper did not quit");
					// A null line means the helper closed its end of the connection.
					Assert.Null(peer.ReadLine());
					// The pause lets a late OnConnectionLost arrive; a requested Disconnect must
					// raise none.
					Thread.Sleep(500);
					Assert.Equal(0, losses);
				}
				finally
				{
					Kill(helper);
				}
			}
		}

		[Fact]
		public void TheHostClosingEndsTheHelperAndLosesTheConnectionOnce()
		{
			using (var peer = new RdpPeer())
			{
				var session = new SandboxedRDPSession(HelperFolder);
				Assert.True(session.Launched);
				Process helper = FindHelper();

				try
				{
					session.Host = "127.0.0.1";
					session.Port = peer.Port;
					session.Width = 64;
					session.Height = 48;
					int losses = 0;
					var lost = new TaskCompletionSource<bool>();
					session.OnConnectionLost = () =>
					{
						losses++;
						lost.TrySetResult(true);
					};

					Assert.True(session.Connect());
					peer.Accept();
					Assert.StartsWith("HELLO", peer.ReadLine());
					session.StartUpdateProcess();
					peer.CloseConnection();

					Assert.True(helper.WaitForExit((int)RdpPeer.Timeout.TotalMilliseconds), "the helper did not quit");
					Assert.True(RdpPeer.Wait(lost.Task));
					// The pause leaves room for a second loss, which must not come.
					Thread.Sleep(500);
					Assert.Equal(1, losses);
					session.Disconnect();
				}
				finally
				{
					Kill(helper);
				}
			}
		}

		[Fact]
		public void TheConnectionIsLostAfterAReconnect()
		{
			using (var peer = new RdpPeer())
			{
				var session = new SandboxedRDPSession(HelperFolder);
				Process helper = FindHelper();

				try
				{
					session.Host = "127.0.0.1";
					session.Port = peer.Port;
					session.Width = 64;
					session.Height = 48;
					var lost = new TaskCompletionSource<bool>();
					session.OnConnectionLost = () => lost.TrySetResult(true);

					Assert.True(session.Connect());
					peer.Accept();
					session.StartUpdateProcess();
					// After Disconnect(true) the same session connects again and the peer accepts
					// a second connection.
					session.Disconnect(true);
					Assert.True(session.Connect());
					peer.Accept();
					Assert.StartsWith("HELLO", peer.ReadLine());
					session.StartUpdateProcess();
					peer.CloseConnection();

					Assert.True(RdpPeer.Wait(lost.Task));
					session.Disconnect();
				}
				finally
				{
					Kill(helper);
				}
			}
		}

		[Fact]
		public void ConnectionIsLostWhenTheHelperGoes()
		{
			// No folder: the helper is taken from the app bundle's Contents/Frameworks.
			var session = new SandboxedRDPSession(null);
			Assert.True(session.Launched);
			Process helper = FindHelper();
			var lost = new TaskCompletionSource<bool>();
			session.OnConnectionLost = () => lost.TrySetResult(true);

			// Killing the helper with no connection open still raises OnConnectionLost.
			helper.Kill();

			Assert.True(RdpPeer.Wait(lost.Task));
			session.Disconnect();
		}

		/// <summary>
		///     The helper that this process started: its last argument is this process's id.
		/// </summary>
		private static Process FindHelper()
		{
			string parent = Process.GetCurrentProcess().Id.ToString();

			// Each numbered folder under /proc is a process; its cmdline file holds the arguments
			// separated by NUL bytes.
			foreach (string folder in Directory.GetDirectories("/proc"))
			{
				string[] arguments;

				try
				{
					arguments = File.ReadAllText(Path.Combine(folder, "cmdline")).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
				}
				catch (Exception)
				{
					// Folders without a readable cmdline, or processes that ended meanwhile, throw
					// and are skipped.
					continue;
				}

				// The helper is the process running FreeRDPSandboxed.exe whose last argument is
				// this process's id; the folder name is its process id.
				if (arguments.Any(a => a.EndsWith("FreeRDPSandboxed.exe")) && arguments.Last() == parent)
				{
					return Process.GetProcessById(int.Parse(Path.GetFileName(folder)));
				}
			}

			throw new Exception("no helper process found");
		}

		private static void Kill(Process process)
		{
			try
			{
				// Kill can throw InvalidOperationException if the helper ends between the check
				// and the call; that is ignored.
				if (!process.HasExited)
				{
					process.Kill();
				}
			}
			catch (InvalidOperationException)
			{
			}
		}
	}
}

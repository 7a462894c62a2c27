/*
 * Runs the RDP connection in a separate child process and exposes it through the same session
 * interface. Launching happens at construction: an RDPProcess starts the child and waits for it to
 * connect over RPC, and Launched records the result. Settings and input pass through ClientProxy
 * into the child. Handlers are stored on ServerProxy, which the child calls back. After a
 * successful Connect, frames are read from a shared buffer named by the process ID. A lost
 * connection is detected from the child process exiting rather than from the RDP loop.
 */
using System;
using VelvaLix;

namespace Daldevel.RemoteConnections
{
	/// <summary>
	///     Represents a forked (sandboxed) FreeRDP session.
	/// </summary>
	public class SandboxedRDPSession : IRDPSession
	{
		private bool disconnecting;

		private bool launched;

		private RDPProcess process;

		/// <summary>
		/// Launching happens here, so an ArgumentException for a missing executable propagates out
		/// of the constructor.
		/// </summary>
		public SandboxedRDPSession(string overridePath)
		{
			this.Initialize(overridePath);
		}

		/// <summary>
		/// Each setting getter or setter makes an RPC call into the child, so these properties work
		/// only after a successful launch.
		/// </summary>
		public int CodecLevel
		{
			get
			{
				return this.process.ClientProxy.CodecLevel;
			}
			set
			{
				this.process.ClientProxy.CodecLevel = value;
			}
		}

		public int ColorDepth
		{
			get
			{
				return this.process.ClientProxy.ColorDepth;
			}
			set
			{
				this.process.ClientProxy.ColorDepth = value;
			}
		}

		public bool ConsoleMode
		{
			get
			{
				return this.process.ClientProxy.ConsoleMode;
			}
			set
			{
				this.process.ClientProxy.ConsoleMode = value;
			}
		}

		public string Domain
		{
			get
			{
				return this.process.ClientProxy.Domain;
			}
			set
			{
				this.process.ClientProxy.Domain = value;
			}
		}

		public bool GatewayBypassLocal
		{
			get
			{
				return this.process.ClientProxy.GatewayBypassLocal;
			}
			set
			{
				this.process.ClientProxy.GatewayBypassLocal = value;
			}
		}

		public string GatewayDomain
		{
			get
			{
				return this.process.ClientProxy.GatewayDomain;
			}
			set
			{
				this.process.ClientProxy.GatewayDomain = value;
			}
		}

		public string GatewayHostname
		{
			get
			{
				return this.process.ClientProxy.GatewayHostname;
			}
			set
			{
				this.process.ClientProxy.GatewayHostname = value;
			}
		}

		public string GatewayPassword
		{
			get
			{
				return this.process.ClientProxy.GatewayPassword;
			}
			set
			{
				this.process.ClientProxy.GatewayPassword = value;
			}
		}

		public uint GatewayPort
		{
			get
			{
				return this.process.ClientProxy.GatewayPort;
			}
			set
			{
				this.process.ClientProxy.GatewayPort = value;
			}
		}

		public string GatewayUsername
		{
			get
			{
				return this.process.ClientProxy.GatewayUsername;
			}
			set
			{
				this.process.ClientProxy.GatewayUsername = value;
			}
		}

		public int Height
		{
			get
			{
				return this.process.ClientProxy.Height;
			}
			set
			{
				this.process.ClientProxy.Height = value;
			}
		}

		public string Host
		{
			get
			{
				return this.process.ClientProxy.Host;
			}
			set
			{
				this.process.ClientProxy.Host = value;
			}
		}

		public int KeyboardLayout
		{
			get
			{
				return this.process.ClientProxy.KeyboardLayout;
			}
			set
			{
				this.process.ClientProxy.KeyboardLayout = value;
			}
		}

		/// <summary>
		/// False when the child did not start or did not connect within the launch timeout.
		/// </summary>
		public bool Launched
		{
			get
			{
				return this.launched;
			}
		}

		public IMemoryBuffer MemoryBuffer
		{
			get;
			private set;
		}

		public bool NetworkLevelAuthentication
		{
			get
			{
				return this.process.ClientProxy.NetworkLevelAuthentication;
			}
			set
			{
				this.process.ClientProxy.NetworkLevelAuthentication = value;
			}
		}

		/// <summary>
		/// Handlers are held on the local ServerProxy, which the child calls over RPC, so assigning
		/// one makes no call into the child.
		/// </summary>
		public OnAuthentication OnAuthentication
		{
			get
			{
				return this.process.ServerProxy.AuthenticateCallback;
			}
			set
			{
				this.process.ServerProxy.AuthenticateCallback = value;
			}
		}

		/// <summary>
		/// Kept locally and raised only by ConnectionStatusChanged when the child process exits
		/// unexpectedly.
		/// </summary>
		public OnConnectionLost OnConnectionLost
		{
			get;
			set;
		}

		public OnError OnError
		{
			get
			{
				return this.process.ServerProxy.ErrorCallback;
			}
			set
			{
				this.process.ServerProxy.ErrorCallback = value;
			}
		}

		public OnAuthentication OnGatewayAuthentication
		{
			get
			{
				return this.process.ServerProxy.GatewayAuthenticateCallback;
			}
			set
			{
				this.process.ServerProxy.GatewayAuthenticateCallback = value;
			}
		}

		public OnRegionUpdated OnRegionUpdated
		{
			get
			{
				return this.process.ServerProxy.RegionUpdatedCallback;
			}
			set
			{
				this.process.ServerProxy.RegionUpdatedCallback = value;
			}
		}

		public OnServerClipboard OnServerClipboard
		{
			get
			{
				return this.process.ServerProxy.ClipboardUpdatedCallback;
			}
			set
			{
				this.process.ServerProxy.ClipboardUpdatedCallback = value;
			}
		}

		public OnVerifyCertificate OnVerifyCertificate
		{
			get
			{
				return this.process.ServerProxy.VerifyCertificateCallback;
			}
			set
			{
				this.process.ServerProxy.VerifyCertificateCallback = value;
			}
		}

		public OnVerifyX509Certificate OnVerifyX509Certificate
		{
			get
			{
				return this.process.ServerProxy.VerifyX509CertificateCallback;
			}
			set
			{
				this.process.ServerProxy.VerifyX509CertificateCallback = value;
			}
		}

		public string Password
		{
			get
			{
				return this.process.ClientProxy.Password;
			}
			set
			{
				this.process.ClientProxy.Password = value;
			}
		}

		public uint Port
		{
			get
			{
				return this.process.ClientProxy.Port;
			}
			set
			{
				this.process.ClientProxy.Port = value;
			}
		}

		public string PreConnectionBlob
		{
			get
			{
				return this.process.ClientProxy.PreConnectionBlob;
			}
			set
			{
				this.process.ClientProxy.PreConnectionBlob = value;
			}
		}

		public bool RedirectAllDrives
		{
			get
			{
				return this.process.ClientProxy.RedirectAllDrives;
			}
			set
			{
				this.process.ClientProxy.RedirectAllDrives = value;
			}
		}

		public bool RedirectClipboard
		{
			get
			{
				return this.process.ClientProxy.RedirectClipboard;
			}
			set
			{
				this.process.ClientProxy.RedirectClipboard = value;
			}
		}

		public bool RedirectHomeDrive
		{
			get
			{
				return this.process.ClientProxy.RedirectHomeDrive;
			}
			set
			{
				this.process.ClientProxy.RedirectHomeDrive = value;
			}
		}

		public int RedirectAudio
		{
			get
			{
				return this.process.ClientProxy.RedirectAudio;
			}
			set
			{
				this.process.ClientProxy.RedirectAudio = value;
			}
		}

		public bool RedirectCapture
		{
			get
			{
				return this.process.ClientProxy.RedirectCapture;
			}
			set
			{
				this.process.ClientProxy.RedirectCapture = value;
			}
		}

		public bool RestrictedAdminMode
		{
			get
			{
				return this.process.ClientProxy.RestrictedAdminMode;
			}
			set
			{
				this.process.ClientProxy.RestrictedAdminMode = value;
			}
		}

		public bool SmartSizing
		{
			get
			{
				return this.process.ClientProxy.SmartSizing;
			}
			set
			{
				this.process.ClientProxy.SmartSizing = value;
			}
		}

		public string Username
		{
			get
			{
				return this.process.ClientProxy.Username;
			}
			set
			{
				this.process.ClientProxy.Username = value;
			}
		}

		public int Width
		{
			get
			{
				return this.process.ClientProxy.Width;
			}
			set
			{
				this.process.ClientProxy.Width = value;
			}
		}

		public OnNewCursor OnNewCursor
		{
			get
			{
				return this.process.ServerProxy.NewCursorCallback;
			}
			set
			{
				this.process.ServerProxy.NewCursorCallback = value;
			}
		}

		public OnFreeCursor OnFreeCursor
		{
			get
			{
				return this.process.ServerProxy.FreeCursorCallback;
			}
			set
			{
				this.process.ServerProxy.FreeCursorCallback = value;
			}
		}

		public OnSetCursor OnSetCursor
		{
			get
			{
				return this.process.ServerProxy.SetCursorCallback;
			}
			set
			{
				this.process.ServerProxy.SetCursorCallback = value;
			}
		}

		public OnDefaultCursor OnDefaultCursor
		{
			get
			{
				return this.process.ServerProxy.DefaultCursorCallback;
			}
			set
			{
				this.process.ServerProxy.DefaultCursorCallback = value;
			}
		}

		public void AddRedirectedDrive(string name, string path)
		{
			this.process.ClientProxy.AddRedirectedDrive(name, path);
		}

		public bool Connect()
		{
			bool result = this.process.ClientProxy.Connect();

			if (result)
			{
				// Opens the buffer for reading under process.ID, the same ID passed to the child
				// at launch, and sizes it from Width and Height as read back from the child.
				this.MemoryBuffer = SharedMemoryBuffer.NewInstanceRead(this.process.ID, this.Width*this.Height*4);
			}

			return result;
		}

		public void Disconnect(bool reconnecting = false)
		{
			// Recorded before anything is torn down, so an exit caused by a deliberate disconnect
			// is not reported as a lost connection.
			this.disconnecting = !reconnecting;
			if (this.process.Connected)
			{
				// The RPC call is made only while the child is still running.
				this.process.ClientProxy.Disconnect(reconnecting);
			}

			// When reconnecting, the RPC server and the child stay alive for reuse. Otherwise the
			// server is closed before the process is stopped.
			if (!reconnecting)
			{
				this.process.Shutdown();
				this.process.Stop();
			}
		}

		public void SendClipboard(string text, int length)
		{
			this.process.ClientProxy.SendClipboard(text, length);
		}

		public void SendKeyboardInput(int keyFlags, uint scancode)
		{
			this.process.ClientProxy.SendKeyboardInput(keyFlags, scancode);
		}

		public void SendMouseInput(int flags, int x, int y)
		{
			this.process.ClientProxy.SendMouseInput(flags, x, y);
		}

		public void SendUnicodeKeyboardInput(char unicode)
		{
			this.process.ClientProxy.SendUnicodeKeyboardInput(unicode);
		}

		public void StartUpdateProcess()
		{
			this.process.ClientProxy.StartUpdateProcess();
		}

		/// <summary>
		/// Reached through ExternalProcess when the child exits. OnConnectionLost is raised only if
		/// the process is no longer running and no full disconnect is under way.
		/// </summary>
		private void ConnectionStatusChanged(object sender, EventArgs e)
		{
			if (this.process.Connected || this.disconnecting)
			{
				return;
			}

			if (this.OnConnectionLost != null)
			{
				this.OnConnectionLost();
			}
		}

		private void Initialize(string overridePath)
		{
			this.process = new RDPProcess(overridePath);
			// The exit callback is attached before Launch, so it is already in place when the
			// child is started.
			this.process.OnConnectionStatusChangeCallback = this.ConnectionStatusChanged;
			this.launched = this.process.Launch();
		}
	}
}

/*
 * Runs an RDP connection in this process through the NativeRDP bindings. Settings are stored in
 * properties and sent to the native instance in one pass by Connect, which also allocates the
 * frame buffer and registers the session in a static map keyed by the native instance pointer.
 * Native callbacks look up that map and forward to the matching On… delegate, returning a default
 * value when the pointer or handler is missing. StartUpdateProcess runs a high-priority loop that
 * pumps native events into MemoryBuffer until Disconnect or a negative result. When the loop ends,
 * it disconnects the native instance and removes the map entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Daldevel.RemoteConnections
{
	/// <summary>
	///     Represents a FreeRDP session.
	/// </summary>
	public class RDPSession : IRDPSession
	{
		/// <summary>
		/// These fields keep every delegate handed to native code referenced by the session; a
		/// delegate that only native code refers to can be garbage-collected while native code
		/// still calls it.
		/// </summary>
		private NativeRDP.AuthenticateCallback authenticateCallback;
		private NativeRDP.ClipboardUpdateCallback clipboardUpdateCallback;
		private NativeRDP.ErrorCallback errorCallback;
		private NativeRDP.AuthenticateCallback gatewayAuthenticateCallback;
		private NativeRDP.RegionUpdatedCallback regionUpdatedCallback;
		private NativeRDP.VerifyCertificateCallback verifyCertificateCallback;
		private NativeRDP.VerifyX509CertificateCallback verifyX509CertificateCallback;
		private NativeRDP.NewCursorCallback newCursorCallback;
		private NativeRDP.FreeCursorCallback freeCursorCallback;
		private NativeRDP.SetCursorCallback setCursorCallback;
		private NativeRDP.DefaultCursorCallback defaultCursorCallback;
		private int height;
		private bool ipcContainer;
		private bool running;
		private int width;
		private Thread updateThread;

		/// <summary>
		/// Static and shared by all sessions, so each callback can find its session from the
		/// instance pointer alone.
		/// </summary>
		private static readonly Dictionary<IntPtr, RDPSession> SessionsByContext =
			new Dictionary<IntPtr, RDPSession>();

		/// <summary>
		/// Keyed by drive name; AddRedirectedDrive ignores a duplicate name and keeps the first
		/// path.
		/// </summary>
		private readonly Dictionary<string, string> redirectedDrives = new Dictionary<string, string>();

		/// <summary>
		///     Initializes a new empty instance of the RDP session class.
		/// </summary>
		public RDPSession()
		{
		}

		public int CodecLevel
		{
			get;
			set;
		}

		public int ColorDepth
		{
			get;
			set;
		}

		public bool ConsoleMode
		{
			get;
			set;
		}

		public string Domain
		{
			get;
			set;
		}

		public bool GatewayBypassLocal
		{
			get;
			set;
		}

		public string GatewayDomain
		{
			get;
			set;
		}

		public string GatewayHostname
		{
			get;
			set;
		}

		public string GatewayPassword
		{
			get;
			set;
		}

		public uint GatewayPort
		{
			get;
			set;
		}

		public string GatewayUsername
		{
			get;
			set;
		}

		public int Height
		{
			get
			{
				return this.height;
			}
			set
			{
				// Odd values round up, e.g. 767 becomes 768, while 768 stays 768.
				this.height = value + (value % 2); // Make sure the height is a multiple of 2
			}
		}

		public string Host
		{
			get;
			set;
		}

		public bool Launched
		{
			get
			{
				// An in-process session has nothing to launch, so this is constant.
				return true;
			}
		}

		public string IPCContainerID
		{
			get;
			set;
		}

		public bool IPCContainer
		{
			get
			{
				return this.ipcContainer;
			}
			set
			{
				this.ipcContainer = value;
			}
		}

		public int KeyboardLayout
		{
			get;
			set;
		}

		public IMemoryBuffer MemoryBuffer
		{
			get;
			private set;
		}

		public bool NetworkLevelAuthentication
		{
			get;
			set;
		}

		public OnAuthentication OnAuthentication
		{
			get;
			set;
		}

		public OnConnectionLost OnConnectionLost
		{
			get;
			set;
		}

		public OnError OnError
		{
			get;
			set;
		}

		public OnAuthentication OnGatewayAuthentication
		{
			get;
			set;
		}

		public OnRegionUpdated OnRegionUpdated
		{
			get;
			set;
		}

		public OnServerClipboard OnServerClipboard
		{
			get;
			set;
		}

		public OnVerifyCertificate OnVerifyCertificate
		{
			get;
			set;
		}

		public OnVerifyX509Certificate OnVerifyX509Certificate
		{
			get;
			set;
		}

		public string Password
		{
			get;
			set;
		}

		public uint Port
		{
			get;
			set;
		}

		public string PreConnectionBlob
		{
			get;
			set;
		}

		public bool RedirectAllDrives
		{
			get;
			set;
		}

		public bool RedirectClipboard
		{
			get;
			set;
		}

		public bool RedirectHomeDrive
		{
			get;
			set;
		}

		public int RedirectAudio
		{
			get;
			set;
		}

		public bool RedirectCapture
		{
			get;
			set;
		}

		public bool RestrictedAdminMode
		{
			get;
			set;
		}

		public bool SmartSizing
		{
			get;
			set;
		}

		public string Username
		{
			get;
			set;
		}

		public int Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value + (value % 2); // Make sure the width is a multiple of 2
			}
		}

		private IntPtr Instance
		{
			get;
			set;
		}

		public OnNewCursor OnNewCursor
		{
			get;
			set;
		}

		public OnFreeCursor OnFreeCursor
		{
			get;
			set;
		}

		public OnSetCursor OnSetCursor
		{
			get;
			set;
		}

		public OnDefaultCursor OnDefaultCursor
		{
			get;
			set;
		}

		public void AddRedirectedDrive(string name, string path)
		{
			if (!this.redirectedDrives.ContainsKey(name))
			{
				this.redirectedDrives.Add(name, path);
			}
		}

		public bool Connect()
		{
			// The buffer holds Width*Height*4 bytes, e.g. 1,024 by 768 gives 3,145,728. With
			// IPCContainer set it is a shared buffer created under IPCContainerID; otherwise it is
			// unmanaged memory.
			this.MemoryBuffer = this.ipcContainer
				? SharedMemoryBuffer.NewInstanceCreate(this.IPCContainerID, (this.Width*this.Height*4))
				: UnmanagedMemoryBuffer.NewInstance((this.Width*this.Height*4));

			if (this.MemoryBuffer == null)
			{
				return false;
			}

			this.Instance = NativeRDP.CreateInstance();

			if (this.Instance == IntPtr.Zero)
			{
				return false;
			}

			// Dictionary.Add throws if this pointer is already registered. Registration comes
			// before any callback is installed, so callbacks can always resolve this session.
			SessionsByContext.Add(this.Instance, this);

			NativeRDP.SetDataDirectory(this.Instance, Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			NativeRDP.SetConsoleMode(this.Instance, this.ConsoleMode, this.RestrictedAdminMode);

			if (!string.IsNullOrEmpty(this.PreConnectionBlob))
			{
				NativeRDP.SetHyperVInfo(this.Instance, this.PreConnectionBlob);
			}

			NativeRDP.SetRedirectClipboard(this.Instance, this.RedirectClipboard);
			// Null strings are sent as empty strings. The last argument is 3 when
			// NetworkLevelAuthentication is on and 1 otherwise.
			NativeRDP.SetConnectionInfo(this.Instance, this.Host ?? string.Empty, this.Username ?? string.Empty,
				this.Password ?? string.Empty, this.Domain ?? string.Empty, (uint) this.Width, (uint) this.Height,
				(uint) this.ColorDepth, this.Port, this.CodecLevel, this.NetworkLevelAuthentication ? 3 : 1);

			NativeRDP.SetSmartSizing(this.Instance, this.SmartSizing);
			NativeRDP.SetKeyboardLayout(this.Instance, this.KeyboardLayout);

			NativeRDP.SetRedirectAllDrives(this.Instance, this.RedirectAllDrives);
			NativeRDP.SetRedirectHomeDrive(this.Instance, this.RedirectHomeDrive);

			// Only drives added before Connect reach the native instance.
			foreach (KeyValuePair<string, string> drive in this.redirectedDrives)
			{
				NativeRDP.RedirectDrive(this.Instance, drive.Key, drive.Value);
			}

			NativeRDP.SetRedirectAudio(this.Instance, this.RedirectAudio, this.RedirectCapture);

			errorCallback = OnErrorCallback;
			authenticateCallback = OnAuthenticateCallback;
			// A callback set through SetGatewayAuthenticateCallback before Connect takes
			// precedence over the default handler.
			gatewayAuthenticateCallback = gatewayAuthenticateCallback ?? OnGatewayAuthenticateCallback;
			regionUpdatedCallback = OnRegionUpdatedCallback;
			clipboardUpdateCallback = OnClipboardUpdateCallback;
			verifyCertificateCallback = OnVerifyCertificateCallback;
			verifyX509CertificateCallback = OnVerifyX509CertificateCallback;
			newCursorCallback = this.OnNewCursorCallback;
			freeCursorCallback = this.OnFreeCursorCallback;
			setCursorCallback = this.OnSetCursorCallback;
			defaultCursorCallback = this.OnDefaultCursorCallback;

			NativeRDP.SetOnRegionUpdated(this.Instance, regionUpdatedCallback);
			NativeRDP.SetOnAuthenticate(this.Instance, authenticateCallback);
			NativeRDP.SetOnClipboardUpdate(this.Instance, clipboardUpdateCallback);
			NativeRDP.SetOnGatewayAuthenticate(this.Instance, gatewayAuthenticateCallback);
			NativeRDP.SetOnVerifyCertificate(this.Instance, verifyCertificateCallback);
			NativeRDP.SetOnVerifyX509Certificate(this.Instance, verifyX509CertificateCallback);
			NativeRDP.SetOnError(this.Instance, errorCallback);
			NativeRDP.SetOnCursorNotifications(this.Instance, newCursorCallback, freeCursorCallback, setCursorCallback,
				defaultCursorCallback);

			if (!string.IsNullOrEmpty(this.GatewayHostname))
			{
				NativeRDP.SetGatewaySettings(this.Instance, this.GatewayHostname, this.GatewayPort, this.GatewayUsername,
					this.GatewayPassword, this.GatewayDomain, this.GatewayBypassLocal);
			}

			int result = NativeRDP.Connect(this.Instance);

			// A result of zero or less counts as failure, and the setup is undone: native
			// disconnect, map removal and buffer disposal.
			if (result <= 0)
			{
				NativeRDP.Disconnect(this.Instance);
				SessionsByContext.Remove(this.Instance);
				this.MemoryBuffer.Dispose();

				return false;
			}

			return true;
		}

		/// <summary>
		/// Each cursor callback resolves the session from the map rather than using this instance,
		/// and does nothing if no handler is set.
		/// </summary>
		private void OnNewCursorCallback(IntPtr instance, uint id, IntPtr data, int x, int y, int w, int h, int hotX,
			int hotY)
		{
			if (!SessionsByContext.ContainsKey(instance))
			{
				return;
			}

			RDPSession session = SessionsByContext[instance];

			if (session.OnNewCursor != null)
			{
				session.OnNewCursor(id, data, x, y, w, h, hotX, hotY);
			}
		}

		private void OnDefaultCursorCallback(IntPtr instance)
		{
			if (!SessionsByContext.ContainsKey(instance))
			{
				return;
			}

			RDPSession session = SessionsByContext[instance];

			if (session.OnDefaultCursor != null)
			{
				session.OnDefaultCursor();
			}
		}

		private void OnSetCursorCallback(IntPtr instance, uint id)
		{
			if (!SessionsByContext.ContainsKey(instance))
			{
				return;
			}

			RDPSession session = SessionsByContext[instance];

			if (session.OnSetCursor != null)
			{
				session.OnSetCursor(id);
			}
		}

		/// <summary>
		/// Returns IntPtr.Zero when the session or the handler is missing; otherwise it passes on
		/// whatever the handler returns.
		/// </summary>
		private IntPtr OnFreeCursorCallback(IntPtr instance, uint id)
		{
			if (!SessionsByContext.ContainsKey(instance))
			{
				return IntPtr.Zero;
			}

			RDPSession session = SessionsByContext[instance];

			if (session.OnFreeCursor != null)
			{
				return session.OnFreeCursor(id);
			}
			return IntPtr.Zero;
		}

		public void Disconnect(bool reconnecting = false)
		{
			// Clearing the handler first stops region updates from reaching the caller while the
			// loop winds down.
			this.OnRegionUpdated = null;
			this.running = false;

			// Joining is skipped on the update thread itself, which happens when UpdateProcess
			// calls Disconnect after a lost connection; a thread joining itself would never
			// return.
			if (this.updateThread != null && this.updateThread != Thread.CurrentThread)
			{
				this.updateThread.Join();
			}

			// Runs after the join, so the update loop is no longer writing into the buffer when it
			// is disposed.
			this.MemoryBuffer.Dispose();
		}

		public void SendClipboard(string text, int length)
		{
			NativeRDP.SendClipboard(this.Instance, text, length);
		}

		public void SendKeyboardInput(int keyFlags, uint scancode)
		{
			NativeRDP.SendScanCode(this.Instance, keyFlags, scancode);
		}

		public void SendMouseInput(int flags, int x, int y)
		{
			NativeRDP.SendCursorEvent(this.Instance, x, y, flags);
		}

		public void SendUnicodeKeyboardInput(char unicode)
		{
			NativeRDP.SendUnicode(this.Instance, Convert.ToInt32(unicode));
		}

		public void SetGatewayAuthenticateCallback(NativeRDP.AuthenticateCallback callback)
		{
			gatewayAuthenticateCallback = callback;
		}

		public void StartUpdateProcess()
		{
			this.updateThread = new Thread(this.UpdateProcess) {Priority = ThreadPriority.Highest};

			// Set before the thread starts, so the loop condition is already true on the first
			// check.
			this.running = true;

			this.updateThread.Start();
		}

		private static bool OnAuthenticateCallback(IntPtr instance, ref string username, ref string password,
			ref string domain)
		{
			if (!SessionsByContext.ContainsKey(instance))
			{
				return false;
			}

			RDPSession session = SessionsByContext[instance];

			// Returns false when no handler is set; otherwise the handler may rewrite the
			// credentials through the ref parameters.
			return session.OnAuthentication != null && session.OnAuthentication(ref username, ref password, ref domain);
		}

		private static void OnClipboardUpdateCallback(IntPtr instance, IntPtr buffer, int length)
		{
			if (!SessionsByContext.ContainsKey(instance))
			{
				return;
			}

			RDPSession session = SessionsByContext[instance];

			if (session.OnServerClipboard == null)
			{
				return;
			}

			// Reads length - 1 characters, leaving out the last unit that the native side counts.
			string text = Marshal.PtrToStringAuto(buffer, length - 1);
			session.OnServerClipboard(text);
		}

		private static void OnErrorCallback(IntPtr instance, int code)
		{
			if (!SessionsByContext.ContainsKey(instance))
			{
				return;
			}

			RDPSession session = SessionsByContext[instance];

			if (session.OnError != null)
			{
				session.OnError(code);
			}
		}

		private static bool OnGatewayAuthenticateCallback(IntPtr instance, ref string username, ref string password,
			ref string domain)
		{
			if (!SessionsByContext.ContainsKey(instance))
			{
				return false;
			}

			RDPSession session = SessionsByContext[instance];

			return session.OnGatewayAuthentication != null &&
				session.OnGatewayAuthentication(ref username, ref password, ref domain);
		}

		private static void OnRegionUpdatedCallback(IntPtr instance, int x, int y, int width, int height)
		{
			if (!SessionsByContext.ContainsKey(instance))
			{
				return;
			}

			RDPSession session = SessionsByContext[instance];

			if (session.OnRegionUpdated != null)
			{
				session.OnRegionUpdated(x, y, width, height);
			}
		}

		private static bool OnVerifyCertificateCallback(IntPtr instance, string subject, string issuer,
			string fingerprint)
		{
			if (!SessionsByContext.ContainsKey(instance))
			{
				return false;
			}

			RDPSession session = SessionsByContext[instance];

			if (session.OnVerifyCertificate != null)
			{
				return session.OnVerifyCertificate(subject, issuer, fingerprint);
			}

			return false;
		}

		private static int OnVerifyX509CertificateCallback(IntPtr instance, IntPtr data, int length, string hostname,
			int port, uint flags)
		{
			if (!SessionsByContext.ContainsKey(instance))
			{
				return 0;
			}

			RDPSession session = SessionsByContext[instance];

			if (session.OnVerifyX509Certificate == null)
			{
				return 0;
			}

			// Returns 0 when the session or the handler is missing; otherwise the raw data is
			// converted to a string of length characters and the handler's result is returned.
			string certificate = Marshal.PtrToStringAuto(data, length);
			return session.OnVerifyX509Certificate(certificate, hostname, port, flags);
		}

		/// <summary>
		/// Needs Connect to have registered Instance; the indexer throws KeyNotFoundException
		/// otherwise.
		/// </summary>
		private void UpdateProcess()
		{
			RDPSession session = SessionsByContext[this.Instance];

			while (this.running)
			{
				NativeRDP.WaitForSingleObject(session.Instance);

				int result = NativeRDP.CheckEventHandles(session.Instance, session.MemoryBuffer.Handle);

				// A negative result reports the lost connection and leaves the loop while running
				// is still true.
				if (result < 0)
				{
					if (this.OnConnectionLost != null)
					{
						this.OnConnectionLost();
					}

					break;
				}
			}

			// Running is still true only when the loop broke on an error, so Disconnect is called
			// here to clear state and dispose the buffer. After an external Disconnect, running is
			// already false.
			if (session.running)
			{
				this.Disconnect();
			}

			// The native disconnect and the map removal happen only on this thread, once the loop
			// has ended by either path.
			NativeRDP.Disconnect(session.Instance);

			if (SessionsByContext.ContainsKey(this.Instance))
			{
				SessionsByContext.Remove(this.Instance);
			}
		}
	}
}

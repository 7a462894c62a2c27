/*
 * Exposes an RDPSession to the far side of an RpcClient. The IClientProxy members pass settings
 * and commands straight to the session. The session's callbacks go to a server proxy that is built
 * from the same client on first use. Credential callbacks hand back whatever the remote side
 * supplies. Cursor images are copied into shared memory named by cursor ID, so the other process
 * can read them. Each buffer stays tracked until the session frees that cursor.
 */
using System;
using Daldevel.RemoteConnections;
using VelvaLix;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FreeRDPSandboxed
{
	public class ClientProxy : IClientProxy
	{			
		private readonly RDPSession rdpSession;
		private readonly RpcClient rpcClient;
		/// <summary>
		/// Maps each cursor ID to the native image pointer and the shared buffer made in
		/// OnNewCursor. OnFreeCursor disposes the buffer and removes the entry.
		/// </summary>
		private readonly Dictionary<uint, RDPCursor> cursors = new Dictionary<uint, RDPCursor>();
		/// <summary>
		/// Left null by the constructor and filled in by the ServerProxy getter.
		/// </summary>
		private IServerProxy serverProxy;

		public ClientProxy (RDPSession rdpSession, RpcClient client)
		{
			this.rdpSession = rdpSession;
			this.rpcClient = client;

			// Every session callback is wired here, so constructing the proxy is enough for
			// session events to reach the remote side.
			this.rdpSession.OnAuthentication = AuthenticateCallback;
			this.rdpSession.OnGatewayAuthentication = GatewayAuthenticateCallback;
			this.rdpSession.OnError = OnErrorCallback;
			this.rdpSession.OnRegionUpdated = RegionUpdatedCallback;			
			this.rdpSession.OnServerClipboard = ClipboardUpdateCallback;
			this.rdpSession.OnVerifyCertificate = VerifyCertificateCallback;
			this.rdpSession.OnVerifyX509Certificate = VerifyX509CertificateCallback;
			this.rdpSession.OnNewCursor = OnNewCursor;
			this.rdpSession.OnFreeCursor = OnFreeCursor;
			this.rdpSession.OnSetCursor = OnSetCursor;
			this.rdpSession.OnDefaultCursor = OnDefaultCursor;
		}

		public IServerProxy ServerProxy
		{
			get {
				// The first access builds an IServerProxyImplementation proxy from the RPC client,
				// and later accesses reuse it.
				if (this.serverProxy == null) {
					this.serverProxy = this.rpcClient.CreateProxy<IServerProxyImplementation>();
				}

				return this.serverProxy;
			}
		}

		/// <summary>
		/// This property and the ones below read and write the session directly, with no checks or
		/// caching.
		/// </summary>
		public int CodecLevel {
			get { return rdpSession.CodecLevel; }
			set { rdpSession.CodecLevel = value; }
		}

		public int ColorDepth {
			get { return rdpSession.ColorDepth; }
			set { rdpSession.ColorDepth = value; }
		}

		public bool ConsoleMode {
			get { return rdpSession.ConsoleMode; }
			set { rdpSession.ConsoleMode = value; }
		}

		public string Domain {
			get { return rdpSession.Domain; }
			set { rdpSession.Domain = value; }
		}

		public bool GatewayBypassLocal {
			get { return rdpSession.GatewayBypassLocal; }
			set { rdpSession.GatewayBypassLocal = value; }
		}

		public string GatewayDomain {
			get { return rdpSession.GatewayDomain; }
			set { rdpSession.GatewayDomain = value; }
		}

		public string GatewayHostname {
			get { return rdpSession.GatewayHostname; }
			set { rdpSession.GatewayHostname = value; }
		}

		public string GatewayPassword {
			get { return rdpSession.GatewayPassword; }
			set { rdpSession.GatewayPassword = value; }
		}

		public uint GatewayPort {
			get { return rdpSession.GatewayPort; }
			set { rdpSession.GatewayPort = value; }
		}

		public string GatewayUsername {
			get { return rdpSession.GatewayUsername; }
			set { rdpSession.GatewayUsername = value; }
		}

		public int Height {
			get { return rdpSession.Height; }
			set { rdpSession.Height = value; }
		}

		public string Host {
			get { return rdpSession.Host; }
			set { rdpSession.Host = value; }
		}

		public int KeyboardLayout {
			get { return rdpSession.KeyboardLayout; }
			set { rdpSession.KeyboardLayout = value; }
		}
		
		public bool NetworkLevelAuthentication {
			get { return rdpSession.NetworkLevelAuthentication; }
			set { rdpSession.NetworkLevelAuthentication = value; }
		}

		public string Password {
			get { return rdpSession.Password; }
			set { rdpSession.Password = value; }
		}

		public uint Port {
			get { return rdpSession.Port; }
			set { rdpSession.Port = value; }
		}

		public string PreConnectionBlob {
			get { return rdpSession.PreConnectionBlob; }
			set { rdpSession.PreConnectionBlob = value; }
		}

		public bool RedirectAllDrives {
			get { return rdpSession.RedirectAllDrives; }
			set { rdpSession.RedirectAllDrives = value; }
		}

		public bool RedirectClipboard {
			get { return rdpSession.RedirectClipboard; }
			set { rdpSession.RedirectClipboard = value; }
		}

		public bool RedirectHomeDrive {
			get { return rdpSession.RedirectHomeDrive; }
			set { rdpSession.RedirectHomeDrive = value; }
		}

		public int RedirectAudio {
			get { return rdpSession.RedirectAudio; }
			set { rdpSession.RedirectAudio = value; }
		}
		
		public bool RedirectCapture {
			get { return rdpSession.RedirectCapture; }
			set { rdpSession.RedirectCapture = value; }
		}

		public bool RestrictedAdminMode {
			get { return rdpSession.RestrictedAdminMode; }
			set{ rdpSession.RestrictedAdminMode = value; }
		}

		public bool SmartSizing {
			get { return rdpSession.SmartSizing; }
			set { rdpSession.SmartSizing = value; }
		}

		public string Username {
			get { return rdpSession.Username; }
			set { rdpSession.Username = value; }
		}

		public int Width {
			get { return rdpSession.Width; }
			set { rdpSession.Width = value; }
		}

		public void AddRedirectedDrive (string name, string path) {
			rdpSession.AddRedirectedDrive (name, path);
		}
		
		/// <summary>
		/// Returns the session's own result, unchanged.
		/// </summary>
		public bool Connect () {
			return rdpSession.Connect ();
		}

		/// <summary>
		/// The reconnecting flag defaults to false and is passed through as given.
		/// </summary>
		public void Disconnect (bool reconnecting = false) {
			rdpSession.Disconnect (reconnecting);
		}

		/// <summary>
		/// The length travels with the text as the caller gave it.
		/// </summary>
		public void SendClipboard (string text, int length) {
			rdpSession.SendClipboard (text, length);
		}

		public void SendKeyboardInput (int keyFlags, uint scancode) {
			rdpSession.SendKeyboardInput (keyFlags, scancode);
		}

		public void SendMouseInput (int flags, int x, int y) {
			rdpSession.SendMouseInput (flags, x, y);
		}

		public void SendUnicodeKeyboardInput(char unicode) {
			rdpSession.SendUnicodeKeyboardInput(unicode);
		}

		public void StartUpdateProcess () {
			rdpSession.StartUpdateProcess ();
		}

		/// <summary>
		/// The remote call's out values fill the session's ref parameters, and its bool result goes
		/// back to the session as is.
		/// </summary>
		private bool AuthenticateCallback (ref string username, ref string password, ref string domain) {
			return ServerProxy.OnAuthentication (out username, out password, out domain);
		}

		/// <summary>
		/// Works like AuthenticateCallback, but for the gateway credentials.
		/// </summary>
		private bool GatewayAuthenticateCallback (ref string username, ref string password, ref string domain) {
			return ServerProxy.OnGatewayAuthentication (out username, out password, out domain);
		}
		
		private void OnErrorCallback (int code) {
			ServerProxy.OnError (code);
		}

		private void RegionUpdatedCallback (int x, int y, int width, int height) {
			ServerProxy.OnRegionUpdated (x, y, width, height);
		}
		
		private bool VerifyCertificateCallback (string subject, string issuer, string fingerprint) {
			return ServerProxy.OnVerifyCertificate (subject, issuer, fingerprint);
		}
		
		/// <summary>
		/// The remote side decides the verification result, and its integer is returned unchanged.
		/// </summary>
		private int VerifyX509CertificateCallback (string data, string hostname, int port, uint flags) {
			return ServerProxy.OnVerifyX509Certificate (data, hostname, port, flags);
		}

		private void ClipboardUpdateCallback (string text) {
			ServerProxy.OnServerClipboard (text);
		}
		
		private void OnNewCursor(uint id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY)	{
			// Four bytes per pixel, so a 32x32 cursor needs 4096 bytes.
			int size = w * h * 4;
			byte[] managedData = new byte[size];
			// The shared memory is named by the decimal cursor ID, so cursor 7 uses the name "7".
			IMemoryBuffer buffer = SharedMemoryBuffer.NewInstanceCreate (id.ToString (), size);
			
			// Marshal.Copy only copies between unmanaged memory and managed arrays, so the image
			// goes through managed memory on its way to the shared buffer.
			Marshal.Copy (data, managedData, 0, size);
			Marshal.Copy (managedData, 0, buffer.Handle, size);

			// The native pointer is kept so OnFreeCursor can hand it back to the session, and the
			// buffer is kept so it can be disposed.
			cursors[id] = new RDPCursor() { data = data, buffer = buffer };
			
			// The pointer is sent as a 64-bit integer along with the size and hotspot. The image
			// bytes themselves sit in the shared buffer named by the ID.
			ServerProxy.OnNewCursor(id, data.ToInt64(), x, y, w, h, hotX, hotY);
		}
		
		private IntPtr OnFreeCursor(uint id) {
			IntPtr data = IntPtr.Zero;

			// The remote side is told before the buffer is disposed, even when the ID is not
			// tracked.
			ServerProxy.OnFreeCursor(id);
			
			// An untracked ID leaves data as IntPtr.Zero, and that is what is returned.
			if (cursors.ContainsKey(id)) {
				RDPCursor cursor = cursors[id];
				cursor.buffer.Dispose ();
				data = cursor.data;
				cursors.Remove(id);
			}
			
			return data;
		}
		
		private void OnSetCursor(uint id) {
			ServerProxy.OnSetCursor(id);
		}
		
		private void OnDefaultCursor() {
			ServerProxy.OnDefaultCursor();
		}
	}
}

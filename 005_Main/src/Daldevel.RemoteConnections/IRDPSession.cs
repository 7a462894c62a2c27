/*
 * Describes a full session object: the settings and commands of IClientProxy, plus a read-only
 * Launched flag, one property per callback delegate for events raised back to the caller, and a
 * MemoryBuffer. The cursor callbacks form a set keyed by a uint id: OnNewCursor supplies an id
 * with its data and geometry, OnSetCursor and OnFreeCursor refer to an id, and OnDefaultCursor
 * takes none.
 */
using System;
using Mono.Posix;
using System.IO.Pipes;

namespace Daldevel.RemoteConnections
{
	public interface IRDPSession
	{
		bool Launched { get; }

		int CodecLevel { get; set; }
		bool ConsoleMode { get; set; }
		string Domain { get; set; }
		bool GatewayBypassLocal { get; set; }
		string GatewayDomain { get; set; }
		string GatewayHostname { get; set; }
		string GatewayPassword { get; set; }
		uint GatewayPort { get; set; }
		string GatewayUsername { get; set; }
		int Height { get; set; }
		string Host { get; set; }
		string Password { get; set; }
		uint Port { get; set; }
		bool RestrictedAdminMode { get; set; }
		bool RedirectClipboard { get; set; }
		bool RedirectAllDrives { get; set; }
		bool RedirectHomeDrive { get; set; }
		string Username { get; set; }
		int Width { get; set; }
		string PreConnectionBlob { get; set; }
		int KeyboardLayout { get; set; }
		int ColorDepth { get; set; }
		bool SmartSizing { get; set; }
		int RedirectAudio { get; set; }
		bool RedirectCapture { get; set; }
		bool NetworkLevelAuthentication { get; set; }

		OnAuthentication OnAuthentication { get; set; }
		OnError OnError { get; set; }
		OnServerClipboard OnServerClipboard { get; set; }
		OnRegionUpdated OnRegionUpdated { get; set; }
		OnVerifyCertificate OnVerifyCertificate { get; set; }
		OnVerifyX509Certificate OnVerifyX509Certificate { get; set; }
		/// <summary>
		/// Gateway credentials reuse the OnAuthentication delegate type, so both prompts share the
		/// same ref username, password and domain signature.
		/// </summary>
		OnAuthentication OnGatewayAuthentication { get; set; }
		OnConnectionLost OnConnectionLost { get; set; }
		OnNewCursor OnNewCursor { get; set; }
		OnFreeCursor OnFreeCursor { get; set; }
		OnSetCursor OnSetCursor { get; set; }
		OnDefaultCursor OnDefaultCursor { get; set; }

		void AddRedirectedDrive(string name, string path);
		bool Connect();
		/// <summary>
		/// reconnecting defaults to false, so a bare Disconnect() call passes false.
		/// </summary>
		void Disconnect(bool reconnecting = false);
		void SendClipboard(string text, int length);
		void SendKeyboardInput(int keyFlags, UInt32 scancode);
		void SendMouseInput(int flags, int x, int y);
		void SendUnicodeKeyboardInput(Char unicode);
		void StartUpdateProcess();

		IMemoryBuffer MemoryBuffer { get; }
	}
}

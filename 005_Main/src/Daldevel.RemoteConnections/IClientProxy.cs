/*
 * Declares the client side of a remote desktop session: connection settings as read-write
 * properties, plus commands for connecting, disconnecting and sending clipboard, keyboard and
 * mouse input. It mirrors the setting and command members of IRDPSession but has no callback
 * properties, no Launched flag and no memory buffer.
 */
using System;
using Mono.Unix;
using Mono.Unix.Native;
using System.Net.Sockets;
using System.ServiceProcess;

namespace Daldevel.RemoteConnections
{
	public interface IClientProxy
	{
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
		string Username { get; set; }
		int Width { get; set; }
		bool RedirectClipboard { get; set; }
		bool RedirectAllDrives { get; set; }
		bool RedirectHomeDrive { get; set; }
		string PreConnectionBlob { get; set; }
		int KeyboardLayout { get; set; }
		int ColorDepth { get; set; }
		bool SmartSizing { get; set; }
		int RedirectAudio { get; set; }
		bool RedirectCapture { get; set; }

		void AddRedirectedDrive(string name, string path);
		bool Connect();
		/// <summary>
		/// Unlike IRDPSession.Disconnect, reconnecting has no default value here, so every caller
		/// must pass it explicitly.
		/// </summary>
		void Disconnect(bool reconnecting);
		void SendClipboard(string text, int length);
		void SendKeyboardInput(int keyFlags, UInt32 scancode);
		void SendMouseInput(int flags, int x, int y);
		void SendUnicodeKeyboardInput(Char unicode);
		void StartUpdateProcess();
		bool NetworkLevelAuthentication { get; set; }
	}
}

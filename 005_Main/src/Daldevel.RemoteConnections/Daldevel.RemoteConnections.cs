/*
 * Declares the shared types for a remote desktop session: the callback delegate types a session
 * raises, a byte-backed message type enum, a native memory buffer contract and a cursor record.
 * The delegates here are the types of the callback properties on IRDPSession. Their IntPtr cursor
 * arguments correspond to the long values that IServerProxy passes for the same callbacks.
 */
using System;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;
using System.Net.Sockets;
using System.ServiceProcess;
using VelvaLix;

namespace Daldevel.RemoteConnections
{
	/// <summary>
	/// Parameters are passed by ref so a handler can read the current credentials and replace them
	/// in place.
	/// </summary>
	public delegate bool OnAuthentication(ref string username, ref string password, ref string domain);
	public delegate void OnError(int code);
	public delegate void OnServerClipboard(string text);
	public delegate void OnRegionUpdated(int x, int y, int width, int height);
	public delegate bool OnVerifyCertificate(string subject, string issuer, string fingerprint);
	public delegate int OnVerifyX509Certificate(string data, string hostname, int port, uint flags);
	public delegate void OnConnectionLost();
	public delegate void OnNewCursor(uint id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY);
	public delegate void OnSetCursor(uint id);
	public delegate IntPtr OnFreeCursor(uint id);
	public delegate void OnDefaultCursor();

	public interface IMemoryBuffer
	{
		int Size { get; }
		IntPtr Handle { get; }
		object Lock { get; }

		void Dispose();
	}

	/// <summary>
	/// Members take implicit values starting at 0 and must fit in a byte, so inserting or
	/// reordering a member shifts the value of every later one. Most settings appear as a Get
	/// followed by its Set, but SetColorDepth comes before GetColorDepth, so a Set value is not
	/// always its Get value plus one.
	/// </summary>
	public enum RDPMessageType : byte
	{
		GetCodecLevel,
		SetCodecLevel,
		GetConsoleMode,
		SetConsoleMode,
		GetDomain,
		SetDomain,
		GetGatewayBypassLocal,
		SetGatewayBypassLocal,
		GetGatewayDomain,
		SetGatewayDomain,
		GetGatewayHostname,
		SetGatewayHostname,
		GetGatewayPassword,
		SetGatewayPassword,
		GetGatewayPort,
		SetGatewayPort,
		GetGatewayUsername,
		SetGatewayUsername,
		GetHeight,
		SetHeight,
		GetHost,
		SetHost,
		GetPassword,
		SetPassword,
		GetPort,
		SetPort,
		GetRestrictedAdminMode,
		SetRestrictedAdminMode,
		GetUsername,
		SetUsername,
		GetWidth,
		SetWidth,
		GetRedirectClipboard,
		SetRedirectClipboard,
		Connect,
		Disconnect,
		StartUpdateProcess,
		GraphicUpdate,
		Authentication,
		MouseEvent,
		KeyboardEvent,
		Error,
		ClientClipboard,
		ServerClipboard,
		VerifyX509Certificate,
		VerifyCertificate,
		GatewayAuthentication,
		GetRedirectAllDrives,
		SetRedirectAllDrives,
		GetRedirectHomeDrive,
		SetRedirectHomeDrive,
		ReturnValue,
		AddRedirectDrive,
		GetPreConnectionBlob,
		SetPreConnectionBlob,
		GetKeyboardLayout,
		SetKeyboardLayout,
		UnicodeKeyboardEvent,
		GetNetworkLevelAuthentication,
		SetNetworkLevelAuthentication,
		SetColorDepth,
		GetColorDepth,
		GetSmartSizing,
		SetSmartSizing,
	}

	/// <summary>
	/// Holds a uint id of the same type the cursor delegates pass, together with a raw data
	/// pointer, a MonoMac AppKit NSCursor and an IMemoryBuffer.
	/// </summary>
	public struct RDPCursor
	{
		public UInt32 id;
		public IntPtr data;
		public MonoMac.AppKit.NSCursor cursor;
		public IMemoryBuffer buffer;
	}
}

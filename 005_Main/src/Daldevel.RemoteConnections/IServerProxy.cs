/*
 * Lists the callbacks a session raises toward its host. They match the delegates in IRDPSession,
 * but credentials come back through out parameters instead of ref ones, and cursor data is carried
 * as long instead of IntPtr.
 */
using Mono.Unix;
using Mono.Unix.Native;
using System.Net.Sockets;
using System.ServiceProcess;

namespace Daldevel.RemoteConnections
{
	public interface IServerProxy
	{
		bool OnAuthentication(out string username, out string password, out string domain);
		bool OnGatewayAuthentication(out string username, out string password, out string domain);
		void OnError(int code);
		void OnRegionUpdated(int x, int y, int width, int height);
		void OnServerClipboard(string text);
		bool OnVerifyCertificate(string subject, string issuer, string fingerprint);
		int OnVerifyX509Certificate(string data, string hostname, int port, uint flags);
		void OnNewCursor(uint id, long data, int x, int y, int w, int h, int hotX, int hotY);
		long OnFreeCursor(uint id);
		void OnSetCursor(uint id);
		void OnDefaultCursor();
	}
}

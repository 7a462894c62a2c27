using System.Net;
using System.Net.Sockets;

namespace Tests
{
	public static class Ports
	{
		// a port on 127.0.0.1 that nothing listens on
		public static int Free()
		{
			// Port 0 lets the system choose an unused port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			// Stopped so the caller can bind the port itself.
			probe.Stop();
			return port;
		}
	}
}

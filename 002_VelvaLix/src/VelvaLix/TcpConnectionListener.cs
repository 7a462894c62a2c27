/*
 * Listens on a TCP port and accepts clients on a background thread, wrapping each in a
 * BaseConnection. OnConnection subscribers see the connection before Start, so they can attach
 * their handlers first.
 */
using VelvaLix.Utils;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace VelvaLix
{
	/// <summary>
	///     Accepts TCP connections and hands each one, not yet reading, to OnConnection.
	/// </summary>
	internal class TcpConnectionListener
	{
		public TcpConnectionListener(IPAddress localAddress, int port)
		{
			this.TcpListener = new TcpListener(localAddress, port);
		}

		public TcpListener TcpListener { get; }

		public Logger Logger { get; set; }

		public event EventHandler<BaseConnection> OnConnection;

		public void Start()
		{
			this.TcpListener.Start();

			Thread thread = new Thread(this.AcceptLoop) { IsBackground = true, Name = "VelvaLix listener" };
			thread.Start();
		}

		private void AcceptLoop()
		{
			while (true)
			{
				TcpClient tcpClient;

				try
				{
					tcpClient = this.TcpListener.AcceptTcpClient();
				}
				catch (Exception e)
				{
					// AcceptTcpClient throws once the listener is stopped; any failure to accept
					// ends the loop and its thread.
					this.Logger?.Log($"Listener stopped: {e.Message}", LogFlags.Trace);
					return;
				}

				try
				{
					BaseConnection connection = new BaseConnection(tcpClient) { Logger = this.Logger };
					this.OnConnection?.Invoke(this, connection);
					connection.Start();
				}
				catch (Exception e)
				{
					this.Logger?.Log($"Connection not taken: {e}", LogFlags.Error);
					// If a subscriber or Start throws, the socket is closed and the loop goes on
					// to the next client.
					tcpClient.Close();
				}
			}
		}
	}
}

/*
 * Launches a separate client executable and connects to it over a loopback RPC channel. Launch
 * starts an RpcServer on an OS-chosen port and registers a ServerProxy that the child can call
 * back. It then starts the child with the port, a session ID and this process's identifier as
 * arguments, and waits up to ten seconds for the child to connect. ClientProxy calls into the
 * child and needs the server that Launch creates. Shutdown closes the server, and Stop ends the
 * child process.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using VelvaLix;
using MonoMac.Foundation;
using System.Threading;

namespace Daldevel.RemoteConnections
{
	/// <summary>
	///     Contains high-level details about a Rpc client process.
	/// </summary>
	internal class RDPProcess
	{
		private const string DefaultExecutableName = "FreeRDPSandboxed.app/Contents/MacOS/FreeRDPSandboxed";

		private readonly AutoResetEvent connectionWaitHandle = new AutoResetEvent(false);

		private readonly ExternalProcess process;

		private bool clientConnected;

		private RpcServer server;

		private IClientProxy clientProxy;

		private string id;

		/// <summary>
		///     Initializes a new instance of the remote process container.
		/// </summary>
		/// <param name="overridePath">
		///     Optional folder holding the sandboxed executable.
		/// </param>
		public RDPProcess(string overridePath)
		{
			string absolutePath;

			if (!string.IsNullOrEmpty(overridePath))
			{
				absolutePath = Path.Combine(overridePath, DefaultExecutableName);

			}
			else
			{
				// With no override, the executable is looked up under Contents/Frameworks inside
				// the running application's bundle.
				absolutePath = Path.Combine(NSBundle.MainBundle.BundlePath, "Contents", "Frameworks",
					DefaultExecutableName);
			}

			this.process = new ExternalProcess(absolutePath);
		}

		public bool Connected
		{
			get
			{
				return this.process.Connected;
			}
		}

		public ExternalProcess.ConnectionStatusChangeCallback OnConnectionStatusChangeCallback
		{
			set
			{
				this.process.OnConnectionStatusChanged = value;
			}
		}

		public IClientProxy ClientProxy
		{
			get
			{
				if (this.clientProxy == null)
				{
					// Created on first use from the server, so Launch must have run before this is
					// read.
					this.clientProxy = this.server.CreateProxy<IClientProxyImplementation>(null);
				}

				return this.clientProxy;
			}
		}

		public ServerProxy ServerProxy
		{
			get;
			private set;
		}

		public string ID
		{
			get
			{
				if (this.id != null)
				{
					return this.id;
				}

				// A GUID is 16 bytes, which Base64 encodes as 24 characters ending in "==".
				// Swapping '/' and '+' and keeping the first 22 characters removes the padding.
				// The value is generated once and reused, so the child and the caller see the same
				// ID.
				string encoded = Convert.ToBase64String(Guid.NewGuid().ToByteArray());

				encoded = encoded.Replace("/", "_");
				encoded = encoded.Replace("+", "-");

				this.id = encoded.Substring(0, 22);

				return this.id;
			}
		}

		/// <summary>
		///     Closes the RPC server.
		/// </summary>
		public void Shutdown()
		{
			if (this.server != null)
			{
				this.server.Close();
			}
		}

		public void Stop()
		{
			if (this.process != null)
			{
				this.process.Stop();
			}
		}

		/// <summary>
		///     Start the underlying external process.
		/// </summary>
		public bool Launch()
		{
			// This global setting applies to every RPC call, not only calls made by this instance.
			BaseConnectionSettings.CallTimeout = 10000;
			// Port 0 lets the operating system choose a free port, which is read back from
			// server.Port for the child's arguments.
			this.server = new RpcServer(IPAddress.Loopback, 0);

			this.ServerProxy = new ServerProxy();
			this.server.RegisterCallee(this.ServerProxy);

			string[] args =
			{
				this.server.Port.ToString(CultureInfo.InvariantCulture), this.ID,
				NSProcessInfo.ProcessInfo.ProcessIdentifier.ToString(CultureInfo.InvariantCulture)
			};

			// Hooked before the child starts, so a connection that arrives early still signals the
			// wait handle.
			this.server.OnConnection += id =>
			{
				this.clientConnected = true;
				this.connectionWaitHandle.Set();
			};

			bool result = this.process.Start(args);

			if (!result)
			{
				return false;
			}

			// The timeout does not fail by itself; the clientConnected flag decides the result.
			this.connectionWaitHandle.WaitOne(TimeSpan.FromSeconds(10));

			if (!this.clientConnected)
			{
				return false;
			}
			return true;
		}
	}
}

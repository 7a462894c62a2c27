/*
 * Client end of the RPC link over one TCP connection. The constructor connects, attaches the
 * shared message and loss handlers, then starts the connection. A call registers a wait for its
 * result under the call ID, sends the call, then blocks or awaits that result. The server's
 * register replies fill registeredInterfaces, which ResolveProxyInterface checks first. Close or a
 * lost connection clears connected, after which calls return null without sending.
 */
using VelvaLix.Utils;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace VelvaLix
{
	/// <summary>
	///     The client end: connects to an RpcServer, registers its callees there, and calls the server's callees.
	/// </summary>
	public class RpcClient : RpcClientBase
	{
		private readonly BaseConnection connection;

		private readonly RpcInterfaceCollection registeredInterfaces = new RpcInterfaceCollection();

		private bool connected;

		public delegate void DisconnectionEventHandler(RpcClient client);

		public event DisconnectionEventHandler OnDisconnection;

		public RpcClient(string host, int port)
		{
			Logger = new Logger(nameof(RpcClient), true, null);
			Logger.Log($"Connecting RpcClient to {host}:{port}", LogFlags.Trace);

			connection = new BaseConnection(new TcpClient(host, port)) { Logger = Logger };
			connected = true;
			// Handlers are attached before Start, so no message the connection reads arrives with
			// nobody subscribed.
			HandleConnectionEstablished(connection);
			connection.Start();
		}

		/// <summary>
		///     Registers the callee here and tells the server its interface.
		/// </summary>
		public override void RegisterCallee(object callee)
		{
			base.RegisterCallee(callee);

			connection.Send(new RpcRegisterMessage { Interfaces = new[] { RpcInterface.CreateDefinition(callee.GetType()) } });
		}

		internal override RpcResultMessage HandleCallback(RpcCallMessage message, uint? calleeID)
		{
			if (message?.Input == null || !connected)
			{
				return null;
			}

			Logger.Log($"Begin call {message.CallID}", LogFlags.Trace);

			// The wait is set up before Send, so a reply that comes back at once is not missed.
			var resultTask = connection.InterceptResultMessageAsync(message.CallID);
			connection.Send(message);
			resultTask.Wait();

			Logger.Log($"End call {message.CallID}", LogFlags.Trace);

			return resultTask.Result;
		}

		internal override async Task<RpcResultMessage> HandleCallbackAsync(RpcCallMessage message, uint? calleeID)
		{
			if (message?.Input == null || !connected)
			{
				return null;
			}

			Logger.Log($"Begin async call {message.CallID}", LogFlags.Trace);

			var resultTask = connection.InterceptResultMessageAsync(message.CallID);
			connection.Send(message);
			var result = await resultTask;

			Logger.Log($"End async call {message.CallID}", LogFlags.Trace);

			return result;
		}

		internal override RpcInterface ResolveProxyInterface(Type type, bool implemented)
		{
			var name = RpcInterface.GetInterfaceName(type);

			RpcInterface rpcInterface;

			// An entry from the peer whose type is not loaded here is not used. A definition made
			// from the local type is added instead, and Add lets it replace that entry.
			if (registeredInterfaces.TryGetInterface(name, out rpcInterface) && rpcInterface.InterfaceType != null)
			{
				return rpcInterface;
			}

			rpcInterface = RpcInterface.CreateDefinition(type);
			registeredInterfaces.Add(rpcInterface);

			return rpcInterface;
		}

		/// <summary>
		///     The server's answer to a registration: the interfaces it now knows.
		/// </summary>
		internal override void HandleRegisterMessage(BaseConnection connection, RpcRegisterMessage message)
		{
			registeredInterfaces.AddRange(message.Interfaces);
		}

		internal override void HandleConnectionLost(BaseConnection connection)
		{
			base.HandleConnectionLost(connection);

			connected = false;
			OnDisconnection?.Invoke(this);
		}

		internal override uint? GetID(BaseConnection connection)
		{
			// The client's one connection, to the server, carries no ID.
			return null;
		}

		public override void Close()
		{
			Logger.Log("Closing RpcClient", LogFlags.Trace);

			connected = false;
			connection.Stop();
		}
	}
}

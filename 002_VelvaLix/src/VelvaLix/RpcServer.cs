/*
 * Runs the listening side of an RPC link. A TCP listener hands each new connection to
 * HandleConnectionEstablished, which gives it an ID and records it in two dictionaries that are
 * always added to and removed from together, one keyed by ID and one by connection. Calls aimed at
 * a client are routed by ID through GetClient, sent over that client's connection, and answered by
 * a result message matched on the call ID. Interface definitions are cached in
 * registeredInterfaces, which is filled both by proxy resolution and by clients' register
 * messages. Close stops the listener and then every connection still in the table.
 */
using VelvaLix.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace VelvaLix
{
    public class RpcServer : RpcClientBase
    {
        private TcpConnectionListener listener;

        /// <summary>
        /// Listens on all local addresses. Port reads the bound port back from the socket, so it
        /// reports the real port even when 0 is passed here.
        /// </summary>
        public RpcServer(int port = 0)
            : this(IPAddress.Any, port)
        {
        }

        private class ConnectedClient
        {
            public ConnectedClient(BaseConnection connection, uint id)
            {
                Connection = connection;
                ID = id;
                RegisteredInterfaces = new RpcInterfaceCollection();
            }

            public uint ID { get; }

            public BaseConnection Connection { get; }

            public RpcInterfaceCollection RegisteredInterfaces { get; }
        }

        /// <summary>
        /// Both maps hold the same ConnectedClient objects, so any add or remove has to touch both
        /// to keep lookups by ID and by connection consistent.
        /// </summary>
        private Dictionary<uint, ConnectedClient> clientsByID = new Dictionary<uint, ConnectedClient>();
        private Dictionary<BaseConnection, ConnectedClient> clientsByConnection = new Dictionary<BaseConnection, ConnectedClient>();

        public delegate void ConnectionEventHandler(uint id);
        public delegate void RegistrationEventHandler(uint id, string interfaceName);

        public event ConnectionEventHandler OnConnection;
        public event ConnectionEventHandler OnDisconnection;

        internal RpcInterfaceCollection registeredInterfaces = new RpcInterfaceCollection();

        /// <summary>
        /// The logger is assigned before the listener uses it, and the handler is subscribed before
        /// Start so that no incoming connection is raised without a subscriber.
        /// </summary>
        public RpcServer(IPAddress localAddress, int port)
        {
            Logger = new Logger(nameof(RpcServer), true, null);
            Logger.Log($"Starting RpcServer at {localAddress}:{port}", LogFlags.Trace);

            listener = new TcpConnectionListener(localAddress, port);
            listener.Logger = Logger;
            listener.OnConnection += Listener_OnConnection;

            listener.Start();
        }

        public int Port
        {
            get
            {
                return ((IPEndPoint)listener.TcpListener.Server.LocalEndPoint).Port;
            }
        }

        private void Listener_OnConnection(object sender, BaseConnection e)
        {
            HandleConnectionEstablished(e);
        }

        private int ConnectedClientsCount
        {
            get
            {
                return clientsByID.Count;
            }
        }

        internal override RpcResultMessage HandleCallback(RpcCallMessage message, uint? calleeID)
        {
            if (message?.Input == null)
            {
                return null;
            }

            Logger.Log($"Begin call {message.CallID} at callee {calleeID}", LogFlags.Trace);

            // A null callee means the single connected client; with no clients or several clients,
            // the call returns null without sending anything.
            var client = GetClient(calleeID);

            if (client == null)
            {
                return null;
            }

            // The wait for the reply is registered before Send, so a result that comes back at
            // once still finds a waiter.
            var resultTask = client.Connection.InterceptResultMessageAsync(message.CallID);
            client.Connection.Send(message);
            // Blocks the calling thread until the matching result arrives; no timeout is applied
            // here.
            resultTask.Wait();

            Logger.Log($"End call {message.CallID} at callee {calleeID}", LogFlags.Trace);

            return resultTask.Result;
        }

        internal override async Task<RpcResultMessage> HandleCallbackAsync(RpcCallMessage message, uint? calleeID)
        {
            if (message?.Input == null)
            {
                return null;
            }

            Logger.Log($"Begin async call {message.CallID} at callee {calleeID}", LogFlags.Trace);

            var client = GetClient(calleeID);

            if (client == null)
            {
                return null;
            }

            // Same ordering as the synchronous path, but the caller awaits the result instead of
            // blocking.
            var resultTask = client.Connection.InterceptResultMessageAsync(message.CallID);
            client.Connection.Send(message);
            var result = await resultTask;

            Logger.Log($"End async call {message.CallID} at callee {calleeID}", LogFlags.Trace);

            return result;
        }

        internal override RpcInterface ResolveProxyInterface(Type type, bool implemented)
        {
            var name = RpcInterface.GetInterfaceName(type);

            RpcInterface rpcInterface;

            if (registeredInterfaces.TryGetInterface(name, out rpcInterface))
            {
                return rpcInterface;
            }

            // An unknown type gets a definition built from it, and that definition is cached, so
            // later lookups by the same name return the same object.
            rpcInterface = RpcInterface.CreateDefinition(type);
            registeredInterfaces.Add(rpcInterface);

            return rpcInterface;
        }

        internal override void HandleRegisterMessage(BaseConnection connection, RpcRegisterMessage message)
        {
            // The client's interfaces go into the shared server-wide collection, not the
            // per-client RegisteredInterfaces; the same message is then sent back on that
            // connection.
            registeredInterfaces.AddRange(message.Interfaces);
            connection.Send(message);
        }

        internal override void HandleConnectionEstablished(BaseConnection connection)
        {
            base.HandleConnectionEstablished(connection);

            var id = DaldevelID.NewID();
            Logger.Log($"Adding new client with ID : {id}", LogFlags.Trace);
            var client = new ConnectedClient(connection, id);

            // Dictionary.Add throws on a duplicate key, so a connection or ID seen twice throws
            // before OnConnection fires.
            clientsByConnection.Add(connection, client);
            clientsByID.Add(id, client);

            // The invocation context is set to the new client before OnConnection handlers run, so
            // they see that client as current.
            RpcInvocationContext.Current = new RpcInvocationContext(id, connection, this);

            OnConnection?.Invoke(id);
        }

        internal override void HandleConnectionLost(BaseConnection connection)
        {
            base.HandleConnectionLost(connection);

            // Expects the connection to have been registered by HandleConnectionEstablished.
            var client = GetClient(connection);
            Logger.Log($"Removing client with ID : {client.ID}", LogFlags.Trace);

            clientsByConnection.Remove(client.Connection);
            clientsByID.Remove(client.ID);

            OnDisconnection?.Invoke(client.ID);
        }

        private ConnectedClient GetClient(BaseConnection connection)
        {
            ConnectedClient client = null;
            clientsByConnection.TryGetValue(connection, out client);
            return client;
        }

        private ConnectedClient GetClient(uint? id)
        {
            ConnectedClient client = null;

            // With an ID of 7, only that entry is looked up; with a null ID and exactly one
            // client, that client is returned; with a null ID and zero or two clients, the result
            // is null.
            if (id != null)
            {
                clientsByID.TryGetValue(id.Value, out client);
            }
            else if (ConnectedClientsCount == 1)
            {
                client = clientsByID.Values.FirstOrDefault();
            }
            else
            {
                return null;
            }

            return client;
        }

        /// <summary>
        /// Returns null for a connection that is not in the table.
        /// </summary>
        internal override uint? GetID(BaseConnection connection)
        {
            var client = GetClient(connection);
            return client?.ID;
        }

        public override void Close()
        {
            Logger.Log("Closing RpcServer", LogFlags.Trace);
            // New connections stop being accepted before the existing ones are stopped.
            listener.TcpListener.Stop();

            var clientCollection = clientsByID.Values;
            // Each connection is stopped, but no entries are removed from either map here.
            foreach (var client in clientCollection)
            {
                Logger.Log($"Disconnecting client {client.ID} at {client.Connection}", LogFlags.Trace);
                client.Connection.Stop();
            }
        }
    }
}

/*
 * Maps each ConnectionType to a ConnectionTypeInfo that carries the delegate opening its session.
 * The static constructor registers RDPConfigured with RdpSessionOpener.Open before the registry is
 * first used, so lookups for that type succeed from the start. Register can add or replace entries
 * later, and the last registration for a type wins. Lookups ignore the sub type, and
 * GetOpenConnection returns null when no info is registered or its Open delegate is null, so
 * callers check for null before opening.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App.RemoteConnections
{
    // What the app knows of a connection type: how to open its session.
    public class ConnectionTypeInfo
    {
        public ConnectionTypeInfo(ConnectionType connectionType, Func<Connection, OpenConnectionParameter, OpenResult> open)
        {
            this.ConnectionType = connectionType;
            this.Open = open;
        }

        public ConnectionType ConnectionType { get; private set; }

        /// <summary>
        /// Takes the connection and its open parameters and returns the OpenResult; it can be null
        /// if the constructor got null, which GetOpenConnection screens out.
        /// </summary>
        public Func<Connection, OpenConnectionParameter, OpenResult> Open { get; private set; }

        public Connection ResolveConnection(Connection connection)
        {
            // Returns the given connection unchanged.
            return connection;
        }
    }

    // The connection types whose sessions this app opens: RDP, through the sandboxed RDP session.
    public static class ConnectionTypeRegistry
    {
        private static readonly Dictionary<ConnectionType, ConnectionTypeInfo> types = new Dictionary<ConnectionType, ConnectionTypeInfo>();

        static ConnectionTypeRegistry()
        {
            Register(new ConnectionTypeInfo(ConnectionType.RDPConfigured, RdpSessionOpener.Open));
        }

        public static void Register(ConnectionTypeInfo info)
        {
            lock (types)
            {
                types[info.ConnectionType] = info;
            }
        }

        public static ConnectionTypeInfo GetTypeInfo(ConnectionType connectionType, string connectionSubType)
        {
            lock (types)
            {
                ConnectionTypeInfo info;
                // An unregistered type gives null rather than throwing.
                return types.TryGetValue(connectionType, out info) ? info : null;
            }
        }

        public static ConnectionTypeInfo GetOpenConnection(ConnectionType connectionType, string connectionSubType)
        {
            ConnectionTypeInfo info = GetTypeInfo(connectionType, connectionSubType);
            return info == null || info.Open == null ? null : info;
        }

        public static ConnectionLogCloseMode GetLogOpenMode(ConnectionType connectionType, string connectionSubType)
        {
            // Both log modes are Default for every type and sub type.
            return ConnectionLogCloseMode.Default;
        }

        public static ConnectionLogCloseMode GetLogCloseMode(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionLogCloseMode.Default;
        }
    }
}

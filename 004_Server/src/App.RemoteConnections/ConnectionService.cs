/*
 * Starts an entry of the current data source by id or name, and defines the small result and
 * registry types used along the way. OpenConnection looks the entry up, reports a missing one to
 * the user, and passes a parameter carrying the open mode to ConnectionHelpers.OpenConnection,
 * which stores a started session in SessionRegistry. SessionRegistry keeps one holder per
 * connection id behind a lock, and RefreshResult packages one or several refreshed connections
 * together with their first item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App.RemoteConnections
{
    // Opens an entry of the current data source: found by id (else by name and group), prepared and started
    // through ConnectionHelpers.
    public static class ConnectionService
    {
        public static bool OpenConnection(string connectionId, string connectionName, string groupName, string arguments, OpenConnectionMode mode)
        {
            Connection connection = ConnectionHelpers.FindConnection(connectionId);
            // The name is tried only when the id lookup fails, including when the id is not a
            // valid Guid; the group then narrows the name match.
            if (connection == null && !String.IsNullOrEmpty(connectionName))
            {
                connection = ConnectionHelpers.FindConnectionByName(connectionName, groupName);
            }
            if (connection == null)
            {
                // The message names the entry by its name when one was given, otherwise by its id.
                AppContext.UserNotifier.ShowError(String.Format(ConnectionErrorMessages.ConnectionNotFound, connectionName ?? connectionId), false);
                return false;
            }
            OpenConnectionParameter parameter = new OpenConnectionParameter();
            parameter.Mode = mode;
            OpenResult result = ConnectionHelpers.OpenConnection(connection, parameter);
            // A null result and a failed open both give false; any message from a failed open is
            // shown inside ConnectionHelpers.OpenConnection, not here.
            return result != null && result.Success;
        }
    }

    public class OpenConnectionParameter
    {
        public OpenConnectionMode Mode { get; set; }

        // the entry to open through the jump host that this parameter opens
        public Connection Jump { get; set; }
    }

    // The outcome of opening a connection: its session when it started.
    public class OpenResult
    {
        public OpenResult(bool success, object session, string message)
        {
            this.Success = success;
            this.Session = session;
            this.Message = message;
        }

        public bool Success { get; private set; }

        public object Session { get; private set; }

        public string Message { get; private set; }
    }

    // What opening a connection's session is given and keeps: the running process, if any.
    public class OpenOptions
    {
        public Process Process { get; set; }
    }

    public class ConnectionResultHolder
    {
        public ConnectionResultHolder(OpenResult connectionResult)
        {
            this.ConnectionResult = connectionResult;
        }

        public OpenResult ConnectionResult { get; private set; }
    }

    // The running sessions, by the id of their connection.
    public static class SessionRegistry
    {
        private static readonly Dictionary<Guid, ConnectionResultHolder> sessions = new Dictionary<Guid, ConnectionResultHolder>();

        public static ConnectionResultHolder Find(Guid connectionId)
        {
            lock (sessions)
            {
                ConnectionResultHolder holder;
                return sessions.TryGetValue(connectionId, out holder) ? holder : null;
            }
        }

        public static void Add(Guid connectionId, ConnectionResultHolder holder)
        {
            lock (sessions)
            {
                // Indexer assignment replaces an earlier holder for the same id instead of
                // throwing as Dictionary.Add would.
                sessions[connectionId] = holder;
            }
        }

        public static bool Remove(Guid connectionId)
        {
            lock (sessions)
            {
                // False when no session was recorded for the id.
                return sessions.Remove(connectionId);
            }
        }
    }

    public class RefreshResult
    {
        public RefreshResult(bool hasRefreshed)
        {
            this.HasRefreshed = hasRefreshed;
            // The other constructors chain here, so Connections starts as an empty array and
            // Connection as null.
            this.Connections = new Connection[0];
        }

        public RefreshResult(bool hasRefreshed, Connection connection) : this(hasRefreshed)
        {
            this.Connection = connection;
            // A null connection gives an empty array rather than an array holding null.
            this.Connections = connection == null ? new Connection[0] : new Connection[] { connection };
        }

        public RefreshResult(bool hasRefreshed, Connection[] connections) : this(hasRefreshed)
        {
            this.Connections = connections;
            // Connection is the array's first item, or null for an empty array; a null array
            // throws at Length.
            this.Connection = connections.Length > 0 ? connections[0] : null;
        }

        public bool HasRefreshed { get; private set; }

        public Connection Connection { get; private set; }

        public Connection[] Connections { get; private set; }
    }
}

/*
 * Keeps the current data source's connections in memory and builds lookups, classification and
 * opening on that store. A private ConnectionCache wraps a list that its members lock before use;
 * lookups search array snapshots, and adding replaces any entry with the same id and main group.
 * Loading either clears the cache, refills it from the data source and then notifies listeners,
 * or, while offline, rebuilds it from the local copy. Opening checks that the type has an opener,
 * resolves the entry, tries the jump host route and then the type's opener, and records a started
 * session in SessionRegistry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App.RemoteConnections
{
    // The state of ConnectionHelpers: the current data source's connection cache, its counts and the members its parts share.
    public static partial class ConnectionHelpers
    {
        /// <summary>
        /// Shared by every member below; callers get copies through ToArray, so they do not iterate
        /// the list while another thread changes it.
        /// </summary>
        private static readonly ConnectionCache connectionCache = new ConnectionCache();

        private static readonly System.Timers.Timer autoRefreshTimer = new System.Timers.Timer();

        private static bool isLoading = true;

        private static string loadedDataSourceId;

        private static bool isDirty;

        private static Action progressCallback;

        private static Func<Connection, bool> connectionFilter;

        private static Action<Connection> connectionAction;

        private static Action<DataSource, EventArgs> dataChanged;

        /// <summary>
        /// IsReady is true as soon as the type is first touched, before any connection has been
        /// loaded.
        /// </summary>
        static ConnectionHelpers()
        {
            IsReady = true;
        }

        public static bool IsReady { get; private set; }

        public static bool IsInLogOffState { get; set; }

        public static Comparison<Connection> DefaultSort { get; set; }

        public static int SessionCount { get; private set; }

        public static int GroupCount { get; private set; }

        public static int CredentialCount { get; private set; }

        public static int DataEntryCount { get; private set; }

        public static int DocumentCount { get; private set; }

        public static int ContactCount { get; private set; }

        public static int SessionScriptToolCount { get; private set; }

        public static int SubConnectionCount { get; private set; }

        public static int ItemCount { get; private set; }

        public static int SelectedCount { get; set; }

        // the current data source: the one DataSourceManager holds
        public static DataSource CurrentDataSource
        {
            get { return DataSourceManager.Current; }
        }

        /// <summary>
        /// Guid.Empty when no data source is current, so callers can compare ids without a null
        /// check.
        /// </summary>
        public static Guid DataSourceId
        {
            get { return CurrentDataSource == null ? Guid.Empty : CurrentDataSource.ID; }
        }

        public static DataSourceSettings Settings
        {
            get { return CurrentDataSource == null ? null : CurrentDataSource.Settings; }
        }

        // the connections of the current data source, as loaded
        public static Connection[] Connections
        {
            get { return connectionCache.ToArray(); }
        }

        public static List<Connection> LocalConnections
        {
            get { return LocalDataSource.LocalConnections; }
        }

        // the loaded connections that take the current data source's id
        private static Connection[] PendingConnections
        {
            get { return connectionCache.ToArray(); }
        }

        internal static bool IsDirty
        {
            get { return isDirty; }
        }

        public static void MarkDirty(bool dirty)
        {
            isDirty = dirty;
        }

        /// <summary>
        /// Prefers an entry that matches both id and main group and falls back to the first entry
        /// with that id alone, so an entry listed under two groups resolves to the requested
        /// group's copy. A null groupName matches any group on the first pass, so both passes then
        /// return the same first match.
        /// </summary>
        public static Connection FindConnection(Guid id, string groupName)
        {
            Connection[] connections = connectionCache.ToArray();
            return connections.FirstOrDefault(c => c.ID == id && (groupName == null || c.GroupMain == groupName))
                ?? connections.FirstOrDefault(c => c.ID == id);
        }

        /// <summary>
        /// A string that is not a valid Guid yields null instead of throwing; a valid one is looked
        /// up with no group preference.
        /// </summary>
        public static Connection FindConnection(string id)
        {
            Guid guid;
            if (!Guid.TryParse(id, out guid))
            {
                return null;
            }
            return FindConnection(guid, null);
        }

        public static Connection FindConnectionById(string id)
        {
            return FindConnection(id);
        }

        // the first connection with this name, in this group when one is given
        public static Connection FindConnectionByName(string name, string groupName)
        {
            // Names compare ignoring case by ordinal rules; a null or empty group matches any
            // group, otherwise the main group must match ignoring case. The first match in the
            // cache's current order wins.
            return connectionCache.ToArray().FirstOrDefault(c => String.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)
                && (String.IsNullOrEmpty(groupName) || String.Equals(c.GroupMain, groupName, StringComparison.OrdinalIgnoreCase)));
        }

        // opens a connection's session: prepared, through its jump host when it has one, then by the opener of its type;
        // the running session is kept in SessionRegistry under the connection's id
        public static OpenResult OpenConnection(Connection connection, OpenConnectionParameter parameter)
        {
            // The check uses the original connection's type before anything is resolved, so an
            // unsupported type is reported to the user and fails with no preparation done.
            if (ConnectionTypeRegistry.GetOpenConnection(connection.ConnectionType, connection.ConnectionSubType) == null)
            {
                string message = String.Format(ConnectionErrorMessages.NoOpenerForConnectionType, connection.ConnectionType);
                AppContext.UserNotifier.ShowError(message, true);
                return new OpenResult(false, null, message);
            }
            Connection prepared = ResolveConnection(connection, true, true);
            // A null from ResolveConnection ends the open with a failed result and no message
            // shown.
            if (prepared == null)
            {
                return new OpenResult(false, null, null);
            }
            OpenResult result;
            if (!TryOpenJumpConnection(prepared, parameter, out result))
            {
                // The opener is looked up again for the resolved copy's type and sub-type, not the
                // original's.
                result = ConnectionTypeRegistry.GetOpenConnection(prepared.ConnectionType, prepared.ConnectionSubType).Open(prepared, parameter);
            }
            if (result != null && result.Success)
            {
                // Stored under the original connection's id, and replaces any session already
                // recorded for that id.
                SessionRegistry.Add(connection.ID, new ConnectionResultHolder(result));
            }
            else if (result != null && !String.IsNullOrEmpty(result.Message))
            {
                AppContext.UserNotifier.ShowError(result.Message, true);
            }
            return result;
        }

        internal static void IndexConnection(Connection connection)
        {
            connectionCache.Add(connection);
        }

        private static void SuppressAllEvents(bool suppress)
        {
        }

        private static void SetSourcesReadOnlyState(bool readOnly)
        {
            connectionCache.IsUpdating = readOnly;
        }

        private static void WaitStartupDelay()
        {
            // The calling thread blocks for the whole delay: 5 gives a 5000 ms sleep, and 0
            // returns at once.
            Thread.Sleep(AppOptions.Defaults.StartupDelay * 1000);
        }

        private static bool IsVisible(Connection connection)
        {
            return connection != null;
        }

        private static Connection[] UseMacVersionForOpeningConnections(Connection[] connections)
        {
            return connections;
        }

        private static Connection[] FilterQuickConnect(Connection[] connections)
        {
            // Builds a new array without any quick-connect entries; the input array is left as it
            // was.
            return connections.Where(c => c.ConnectionType != ConnectionType.QuickConnect).ToArray();
        }

        private static bool ContainsGroup(string group, List<Connection> connections)
        {
            // True when any of the given connections sits in the group, or when the cache holds a
            // group or group template with that main group; both tests ignore case.
            return connections.Any(c => String.Equals(c.GroupMain, group, StringComparison.OrdinalIgnoreCase))
                || connectionCache.Find(c => IsGroup(c, true) && String.Equals(c.GroupMain, group, StringComparison.OrdinalIgnoreCase)) != null;
        }

        private static bool IsSameEntry(Connection a, Connection b)
        {
            return a.ID == b.ID;
        }

        private static bool ShouldRefresh(Connection connection, bool force)
        {
            // force wins over the entry's own cache action; without it, only entries marked
            // Refresh qualify.
            return force || connection.IntelligentCacheAction == IntelligentCacheAction.Refresh;
        }

        private static bool CanOpenConnection(Connection connection)
        {
            return !connection.MetaInformation.IsExpired;
        }

        /// <summary>
        /// Blocks while the host check runs, and overwrites state with the outcome whatever it held
        /// before.
        /// </summary>
        private static bool ConnectionReachable(Connection connection, ref HostAvailabilityState state)
        {
            bool reachable = HostUtils.IsReachable(HostResolver.GetHost(connection));
            state = reachable ? HostAvailabilityState.Available : HostAvailabilityState.Unavailable;
            return reachable;
        }

        private static bool IsGroup(Connection connection, bool includeTemplates)
        {
            return connection.ConnectionType == ConnectionType.Group || (includeTemplates && connection.ConnectionType == ConnectionType.GroupTemplate);
        }

        private static bool IsCredentialEntry(Connection connection, bool includeTemplates)
        {
            return connection.ConnectionType == ConnectionType.Credential;
        }

        private static bool IsDataEntry(Connection connection, bool includeTemplates)
        {
            return connection.ConnectionType == ConnectionType.DataEntry;
        }

        private static bool IsScriptTool(Connection connection, bool includeTemplates)
        {
            return connection.ConnectionType == ConnectionType.SessionTool;
        }

        private static bool IsDocument(Connection connection, bool includeTemplates)
        {
            return connection.ConnectionType == ConnectionType.Document;
        }

        private static bool IsContact(Connection connection, bool includeTemplates)
        {
            return connection.ConnectionType == ConnectionType.Contact;
        }

        /// <summary>
        /// Anything that is not a group, credential, data entry, session tool, document or contact
        /// counts as a session. includeTemplates only changes the group test, so a group template
        /// counts as a session when it is false and not when it is true.
        /// </summary>
        private static bool IsSession(Connection connection, bool includeTemplates)
        {
            return !IsGroup(connection, includeTemplates) && !IsCredentialEntry(connection, includeTemplates) && !IsDataEntry(connection, includeTemplates)
                && !IsScriptTool(connection, includeTemplates) && !IsDocument(connection, includeTemplates) && !IsContact(connection, includeTemplates);
        }

        // an entry of the data source joins the cache
        private static void AddConnection(Connection connection, bool isMainGroup)
        {
            // Goes into the cache, replacing any entry with the same id and main group, and is
            // also added to ConnectionTree's list.
            connectionCache.Add(connection);
            ConnectionTree.Connections.Add(connection);
        }

        // links an entry to the group entry that holds it
        private static void AttachConnection(Connection connection)
        {
            string group = connection.GroupMain;
            // A group's main group is its own full path, so its parent is the group one level up:
            // "Servers\Web" looks for "Servers", and a top-level "Servers" gets no parent. Other
            // entries use their main group as it is.
            if (IsGroup(connection, false) && !String.IsNullOrEmpty(group))
            {
                int separator = group.LastIndexOf('\\');
                group = separator < 0 ? null : group.Substring(0, separator);
            }
            // The parent is the first cached group, templates excluded, whose main group matches
            // the path ignoring case, skipping the entry itself; no path or no match leaves Parent
            // null.
            connection.Parent = String.IsNullOrEmpty(group) ? null
                : connectionCache.Find(c => c != connection && IsGroup(c, false) && String.Equals(c.GroupMain, group, StringComparison.OrdinalIgnoreCase));
        }

        private static void DetachConnection(Connection connection)
        {
            connection.Parent = null;
        }

        private static void ReleaseConnection(Connection connection)
        {
            DetachConnection(connection);
        }

        // puts the fresh copy of a connection in place of the old ones in the list
        private static bool RefreshConnectionWithParents(Connection connection, List<Connection> connections, bool allChilds)
        {
            // Matching uses both id and main group, so a copy of the same entry under another
            // group stays in the list.
            connections.RemoveAll(c => c.ID == connection.ID && c.GroupMain == connection.GroupMain);
            connections.Add(connection);
            // Children are found by their parent's id rather than by reference, so children of a
            // replaced copy are relinked to the new object.
            if (allChilds)
            {
                foreach (Connection child in connections.Where(c => c.Parent != null && c.Parent.ID == connection.ID))
                {
                    child.Parent = connection;
                }
            }
            return true;
        }

        // loads the data source's connections into the cache
        private static void PerformLoadConnectionsFromDataSource(DataSource dataSource, bool activated, bool needsLoad)
        {
            // When needsLoad is false nothing happens, not even a change notice.
            if (!needsLoad)
            {
                return;
            }
            // The connections are fetched before the cache is cleared, so if GetConnections
            // throws, the old cache stays in place.
            Connection[] connections = dataSource.GetConnections();
            connectionCache.Clear();
            RefreshConnections(dataSource, connections);
            SuppressAllEvents(false);
            // Listeners are notified only after the cache holds the new set.
            OnDataChanged(dataSource, EventArgs.Empty);
        }

        // loads the data source again, from the start: while offline, from its local copy
        private static bool LoadConnectionsFromDataSource(DataSource dataSource, bool force)
        {
            if (force)
            {
                loadedDataSourceId = null;
            }
            // Offline mode bypasses LoadDataSource: the cache is rebuilt from the local copy,
            // sorted and reported as loaded, and force has no effect beyond clearing the loaded
            // id.
            if (LocalDataSource.IsOfflineMode)
            {
                connectionCache.Clear();
                // Add replaces duplicates, so if the local copy lists the same id under the same
                // main group twice, only the last occurrence stays.
                connectionCache.AddRange(LocalDataSource.GetConnections(dataSource));
                connectionCache.Refresh();
                return true;
            }
            return LoadDataSource(dataSource);
        }

        private static void SaveDataSource(DataSource dataSource)
        {
            DataSourceManager.Save(dataSource);
        }

        private static void EnableAutoRefresh()
        {
            autoRefreshTimer.Enabled = true;
        }

        // a data entry keeps the password of the credential entry it names
        private static void ResolveDataEntryPassword(Connection connection, DataSource dataSource)
        {
            // Only data entries that name a credential entry are handled; any other entry returns
            // unchanged.
            if (connection.ConnectionType != ConnectionType.DataEntry || String.IsNullOrEmpty(connection.DataEntry.CredentialConnectionID))
            {
                return;
            }
            // A password already stored on the data entry is kept. Only an empty one is filled
            // from the named credential, and that step also overwrites the data entry's user name
            // and domain.
            if (String.IsNullOrEmpty(connection.DataEntry.Password))
            {
                CredentialHelper.ResolveCredential(connection, connection.DataEntry.CredentialConnectionID, CredentialRepositoryDestination.CredentialDataEntry, null, CredentialResolveMode.Local);
            }
        }

        // The loaded connections, one per entry and group, sorted and counted on Refresh.
        private sealed class ConnectionCache
        {
            /// <summary>
            /// Every member except Connections and IsUpdating locks this list before touching it;
            /// Connections hands out the live list with no lock held.
            /// </summary>
            private readonly List<Connection> connections = new List<Connection>();

            public List<Connection> Connections
            {
                get { return this.connections; }
            }

            public bool IsUpdating { get; set; }

            public int Count
            {
                get { lock (this.connections) { return this.connections.Count; } }
            }

            public Connection[] ToArray()
            {
                lock (this.connections)
                {
                    return this.connections.ToArray();
                }
            }

            public void Add(Connection connection)
            {
                lock (this.connections)
                {
                    // An entry is identified by id plus main group. Adding the same id under
                    // another group keeps both, while the same pair replaces the old entry and
                    // moves it to the end.
                    this.connections.RemoveAll(c => c.ID == connection.ID && c.GroupMain == connection.GroupMain);
                    this.connections.Add(connection);
                }
            }

            public void AddRange(IEnumerable<Connection> connections)
            {
                // Duplicates inside the range follow Add's rule, so the later one wins.
                foreach (Connection connection in connections)
                {
                    this.Add(connection);
                }
            }

            public Connection Find(Predicate<Connection> match)
            {
                lock (this.connections)
                {
                    return this.connections.Find(match);
                }
            }

            public int RemoveAll(Predicate<Connection> match)
            {
                lock (this.connections)
                {
                    return this.connections.RemoveAll(match);
                }
            }

            public void Clear()
            {
                lock (this.connections)
                {
                    this.connections.Clear();
                }
            }

            public void Refresh()
            {
                lock (this.connections)
                {
                    // Sorting happens under the lock, so snapshots see either the old order or the
                    // sorted one, never a list that is partly sorted.
                    SortConnections(this.connections);
                }
            }

            public Connection[] GetState()
            {
                return this.ToArray();
            }
        }

        private sealed class RefreshContext
        {
            public Connection Connection { get; set; }

            public bool Reload { get; set; }

            public bool Matches(Connection connection)
            {
                // Compares ids only, ignoring the main group, unlike the cache's duplicate rule;
                // Connection must be set before this is called.
                return connection.ID == this.Connection.ID;
            }
        }
    }
}

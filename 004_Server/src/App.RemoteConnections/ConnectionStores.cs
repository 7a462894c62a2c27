/*
 * Keeps an in-memory copy of each data source's connections, keyed by the data source's ID, and
 * answers the app's questions about caching, permissions and sessions. Loading ends with
 * EndLoadConnectionsFromDataSource, which snapshots ConnectionHelpers.Connections under the
 * current data source's ID. SaveConnection, Reload, DeleteConnections and Reset then keep those
 * copies current, all under one lock. Reads return new lists, so callers cannot change a stored
 * copy by changing what they get back. Most other classes return fixed answers: CurrentUser is an
 * administrator with no user ID and no security groups, and SyncDecider and CacheWriter share
 * ConnectionHelpers' dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App.RemoteConnections
{
    // The local copy of each data source's connections: what the app last loaded, kept for offline use.
    public static class LocalDataSource
    {
        /// <summary>
        /// Keyed by DataSource.ID; every read and write in this class locks this dictionary, so the
        /// lists inside it are only touched under that lock.
        /// </summary>
        private static readonly Dictionary<Guid, List<Connection>> copies = new Dictionary<Guid, List<Connection>>();

        public static bool IsOfflineMode { get; set; }

        public static bool IsInitialized { get; private set; }

        public static bool CanSaveOffline
        {
            // True only when a current data source exists and its OfflineMode is ReadWrite; the
            // base DataSource reports Disabled, so it takes a subclass that overrides OfflineMode
            // to make this true.
            get { return ConnectionHelpers.CurrentDataSource != null && ConnectionHelpers.CurrentDataSource.OfflineMode == OfflineMode.ReadWrite; }
        }

        public static bool HasLocalCopy
        {
            // Follows the settable LocalCopy reference only; a copy stored in the dictionary does
            // not make this true.
            get { return LocalCopy != null; }
        }

        public static DataSource LocalCopy { get; set; }

        public static bool IsLoaded
        {
            // Reads ConnectionHelpers.CurrentDataSource on each call, so switching data source
            // changes the answer without touching the dictionary.
            get { lock (copies) { return ConnectionHelpers.CurrentDataSource != null && copies.ContainsKey(ConnectionHelpers.CurrentDataSource.ID); } }
        }

        public static List<Connection> LocalConnections
        {
            // With no current data source an empty list is returned rather than null.
            get { return ConnectionHelpers.CurrentDataSource == null ? new List<Connection>() : Copy(ConnectionHelpers.CurrentDataSource.ID); }
        }

        private static List<Connection> Copy(Guid id)
        {
            lock (copies)
            {
                List<Connection> copy;
                // Returns a new list built from the stored one, so callers may add or remove items
                // without changing the cached copy; the Connection objects themselves are shared.
                // An unknown ID gives an empty list, not null.
                return copies.TryGetValue(id, out copy) ? copy.ToList() : new List<Connection>();
            }
        }

        public static List<Connection> GetConnections(DataSource dataSource)
        {
            // dataSource must not be null, since its ID is read directly.
            return Copy(dataSource.ID);
        }

        public static Connection[] GetDataConnectionsSecurityGroupDirectoryView()
        {
            return new Connection[0];
        }

        public static void Reset(DataSource dataSource, bool all)
        {
            lock (copies)
            {
                // A null data source means clear everything; SystemHelper.ResetState relies on
                // this to forget every copy.
                if (all || dataSource == null)
                {
                    copies.Clear();
                }
                else
                {
                    copies.Remove(dataSource.ID);
                }
            }
        }

        public static void SaveConnection(Connection connection, DataSource dataSource, bool flush)
        {
            lock (copies)
            {
                List<Connection> copy;
                // The list is created on the first save for a data source, so saving works before
                // any load has happened.
                if (!copies.TryGetValue(dataSource.ID, out copy))
                {
                    copy = new List<Connection>();
                    copies[dataSource.ID] = copy;
                }
                // Removing by ID before adding keeps at most one entry per connection ID; saving a
                // connection whose ID is already present puts the new object at the end of the
                // list in place of the old one.
                copy.RemoveAll(c => c.ID == connection.ID);
                // A connection marked OfflineAction.Delete is only removed, so saving it acts as a
                // delete.
                if (connection.OfflineAction != OfflineAction.Delete)
                {
                    copy.Add(connection);
                }
            }
        }

        public static void Reload(Connection connection)
        {
            if (ConnectionHelpers.CurrentDataSource != null)
            {
                // Goes through SaveConnection, so the replace-by-ID and Delete-action rules apply
                // here too; with no current data source the call does nothing.
                SaveConnection(connection, ConnectionHelpers.CurrentDataSource, false);
            }
        }

        public static bool DeleteConnections(List<Connection> connections, bool flush)
        {
            lock (copies)
            {
                foreach (List<Connection> copy in copies.Values)
                {
                    // Matches by ID in every data source's copy, not just the current one; the
                    // work grows with each copy's size times the number of connections given.
                    copy.RemoveAll(c => connections.Any(d => d.ID == c.ID));
                }
            }
            return true;
        }

        public static void Synchronize(DataSource dataSource)
        {
        }

        public static void Flush()
        {
        }

        // the connections just loaded become the current data source's local copy
        public static void EndLoadConnectionsFromDataSource()
        {
            if (ConnectionHelpers.CurrentDataSource == null)
            {
                return;
            }
            lock (copies)
            {
                // Stores a snapshot, so later changes to ConnectionHelpers.Connections don't reach
                // the copy until the next load or SaveConnection.
                copies[ConnectionHelpers.CurrentDataSource.ID] = ConnectionHelpers.Connections.ToList();
            }
            // Set only after a copy was taken; with no current data source the early return leaves
            // IsInitialized as it was.
            IsInitialized = true;
        }
    }

    public static class DataManager
    {
        public static bool IsOfflineMode
        {
            // Mirrors the app-wide switch only; DataSource.IsOfflineMode also requires the data
            // source's own OfflineMode to be enabled.
            get { return LocalDataSource.IsOfflineMode; }
        }

        public static bool IsSyncingChanges
        {
            get { return false; }
        }
    }

    public enum CacheMode
    {
        Default,
    }

    public static class CacheSettings
    {
        public static CacheMode DefaultMode
        {
            get { return CacheMode.Default; }
        }
    }

    // whether the data source must be loaded again: when its data changed since the last load
    public static class SyncDecider
    {
        public static bool ShouldRefresh(DataSource dataSource, CacheMode mode, List<Connection> localConnections)
        {
            // Only the shared dirty flag decides; the data source, mode and local list are not
            // consulted. CacheWriter.SaveState clears that flag, so a refresh is reported until
            // the next state save.
            return ConnectionHelpers.IsDirty;
        }
    }

    // Saving the cache's state marks it clean.
    public static class CacheWriter
    {
        public static void SaveState(Connection[] state)
        {
            // The given state is not stored here; saving only clears the dirty flag that
            // SyncDecider reads.
            ConnectionHelpers.MarkDirty(false);
        }

        public static void SaveConnections(List<Connection> connections)
        {
        }
    }

    public static class CacheHelper
    {
        public static void IndexConnection(Connection connection)
        {
            ConnectionHelpers.IndexConnection(connection);
        }
    }

    public static class ConnectionValidator
    {
        public static bool IsValid(Connection connection)
        {
            // A null connection is invalid; otherwise only MetaInformation.IsExpired decides, and
            // MetaInformation is read without a null check.
            return connection != null && !connection.MetaInformation.IsExpired;
        }

        public static void IndexConnection(Connection connection)
        {
            ConnectionHelpers.IndexConnection(connection);
        }
    }

    // The entries of the navigation tree.
    public static class ConnectionTree
    {
        private static readonly List<Connection> connections = new List<Connection>();

        private static readonly List<Connection> items = new List<Connection>();

        public static List<Connection> Connections
        {
            get { return connections; }
        }

        public static List<Connection> Items
        {
            get { return items; }
        }

        public static void Add(Connection connection, bool expand)
        {
            // Adds to Items only, leaving Connections unchanged; the same connection can be added
            // more than once.
            items.Add(connection);
        }
    }

    public static class SpecialConnections
    {
        public static Connection PortForwarding { get; set; }

        public static void Reset()
        {
            PortForwarding = null;
        }
    }

    public static class ExpirationChecker
    {
        public static bool IsConnectionHasSession(Connection connection)
        {
            // True when SessionRegistry finds a session under the connection's ID.
            return SessionRegistry.Find(connection.ID) != null;
        }
    }

    public static class ConnectionOrdering
    {
        public static void RefreshIsPrivateVault(Connection[] connections, bool isPrivateVault)
        {
        }
    }

    public static class ConnectionStore
    {
        public static void RemoveMetaData(Connection connection)
        {
            connection.EmbeddedDataInfo = null;
        }

        // the groups that hold a connection, the outermost first
        public static IEnumerable<Connection> GetParents(Connection connection, bool useCache, bool includeSelf)
        {
            List<Connection> parents = new List<Connection>();
            // Walking up from the direct parent and inserting each at index 0 puts the outermost
            // group first; for groups A > B holding C, the walk meets B then A, giving [A, B], and
            // includeSelf makes it [A, B, C].
            for (Connection parent = connection.Parent; parent != null; parent = parent.Parent)
            {
                parents.Insert(0, parent);
            }
            if (includeSelf)
            {
                parents.Add(connection);
            }
            return parents;
        }
    }

    // The user of the app: alone on this Mac, so administrator, with no security group of a server.
    public static class CurrentUser
    {
        public static bool IsAdministrator
        {
            get { return true; }
        }

        public static Guid? UserInfoID
        {
            get { return null; }
        }

        public static string CurrentUserName
        {
            get { return SystemHelper.CurrentUserName; }
        }

        public static Guid[] GetSecurityGroupIDForEditMode()
        {
            return new Guid[0];
        }

        public static Guid[] GetSecurityGroupIDForRead(Guid userInfoId)
        {
            return new Guid[0];
        }

        public static bool AllowUserViewSecurityGroup(string securityGroup, Guid[] securityGroupIds)
        {
            // A null or empty group is visible to everyone; otherwise the string must equal some
            // ID's ToString() output, the lowercase hyphenated form, so an uppercase or braced
            // GUID string does not match.
            return String.IsNullOrEmpty(securityGroup) || securityGroupIds.Any(id => id.ToString() == securityGroup);
        }

        public static void ReloadPermissions()
        {
        }

        public static void EndLoading()
        {
        }
    }

    public class SecurityFilter
    {
        public Guid[] SecurityGroupIDs { get; set; }

        public bool IsAllowed(Connection connection)
        {
            // SecurityGroupIDs must be set before a connection with a security group is checked,
            // since Any is called on it.
            return CurrentUser.AllowUserViewSecurityGroup(connection.SecurityGroup, this.SecurityGroupIDs);
        }
    }

    public static class GroupFilter
    {
        public static Connection[] GetAccessibleConnections(Connection[] connections)
        {
            return connections;
        }
    }

    public static class Refresher
    {
        public static void RefreshVisualFeedbacks()
        {
            AppContext.UserNotifier.Navigator.Refresh(true);
        }
    }

    public static class Scheduler
    {
        public static void Dispatch(Action action, bool wait)
        {
            // Runs the action at once on the calling thread, whatever wait says, so Dispatch
            // returns only after the action has finished.
            action();
        }
    }

    public static class ConnectionSync
    {
        public static void Synchronize(DataSource dataSource, List<Connection> localConnections, int selectedCount)
        {
        }
    }

    public static class SystemHelper
    {
        public static string CurrentUserName
        {
            get { return Environment.UserName; }
        }

        // forgets the local copies of the data sources
        public static void ResetState()
        {
            // A null data source with all set clears the copy of every data source.
            LocalDataSource.Reset(null, true);
        }
    }

    public static class ProcessHelper
    {
        public static bool IsProcessIdRunning(Process process)
        {
            try
            {
                // HasExited throws InvalidOperationException when no process is associated with
                // the Process object; that case counts as not running.
                return !process.HasExited;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }

    public static class SessionInfo
    {
        public static string SessionName { get; set; }

        public static Process CurrentProcess
        {
            // Each read calls Process.GetCurrentProcess and so gets a new Process object.
            get { return Process.GetCurrentProcess(); }
        }
    }

    public static class RuntimeMode
    {
        public static bool ConsoleMode { get; set; }
    }

    public static class PowerShellDetector
    {
        public static bool IsPowerShell
        {
            get { return false; }
        }
    }

    public enum HostAvailabilityState
    {
        Unknown,
        Available,
        Unavailable,
    }
}

namespace RemoteDesktopManager.AddOn
{
    // The overrides a data source's security sets on its entries.
    public class SecurityOverride
    {
    }

    public enum OverrideMode
    {
        Connection,
    }

    public static class OverrideHelper
    {
        public static SecurityOverride[] SecurityOverrides { get; set; }

        public static void ApplyOverrides(Connection connection, OverrideMode mode, bool decrypt)
        {
        }
    }
}

namespace Daldevel.RemoteDesktopManager.AddOn
{
    // Prepares an entry that a data source loads.
    public static class ConnectionInitializer
    {
        public static void Initialize(App.RemoteConnections.DataSource dataSource, Connection connection)
        {
            // Only the data source's ID is stamped on the entry; nothing else about the connection
            // changes.
            connection.DataSourceID = dataSource.ID;
        }
    }
}

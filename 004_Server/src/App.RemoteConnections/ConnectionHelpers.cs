/*
 * Static helpers that move connections between a data source and the in-memory connection tree.
 * They attach embedded files to a connection as private attachments, rebuild the tree from a
 * prepared connection list, and narrow connection lists by visibility and by the current user's
 * security groups. They also resolve a connection's jump host or VPN session and probe whether a
 * data source is available, reachable or can be activated. Several methods lazily create a
 * delegate on first use and keep it in a static field of the partial class (connectionFilter,
 * connectionAction, progressCallback), so later calls reuse the same instance. The data-source
 * probes rethrow CriticalException and AbortException but turn any other failure into a fixed
 * boolean result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager;

namespace App.RemoteConnections
{
    public static partial class ConnectionHelpers
    {
        /// <summary>
        /// Returns false for a null connection or info, or when no data source is passed and none
        /// is found by the connection's DataSourceID; otherwise it replaces any existing attachment
        /// with the same subtype and returns true.
        /// </summary>
        private static bool AttachEmbeddedData(Connection connection, EmbeddedDataInfo info, DataSource dataSource)
        {
            if (connection == null)
            {
                return false;
            }
            if (info == null)
            {
                return false;
            }
            // A missing dataSource is logged and then looked up through the connection's
            // DataSourceID as a fallback.
            if (dataSource == null)
            {
                ErrorLogger.Log(LocalizedStrings.GetString(6899));
                dataSource = DataSourceManager.GetDataSource(connection.DataSourceID);
                if (dataSource == null)
                {
                    return false;
                }
            }

            // The existing attachment is found by the connection ID as text plus the subtype, so
            // at most one attachment per connection and subtype is kept by this method.
            AttachmentItem item = AttachmentService.GetAttachmentByFilename(connection.ID.ToString(), info.SubType);
            //Remove the connection attachment if existing to avoid conflict
            if (item != null && dataSource != null )
            {
                dataSource.Attachment.Remove(item);
            }


            //Add the attachment
            AttachmentItem attachment = new AttachmentItem();
            attachment.IsPrivate = true;
            string physicalFile;
            string tmp = String.Empty;
            // With no Path but some Data, the bytes go to a temporary file and the attachment gets
            // an empty Filename; otherwise the file at Path is used as is and its name kept. An
            // empty Path with null Data also takes the else branch.
            if (String.IsNullOrEmpty(info.Path) && info.Data != null)
            {
                tmp = FileUtils.Combine(TempPaths.TempPath, "file.attachment");
                File.WriteAllBytes(tmp, info.Data);
                physicalFile = tmp;

                attachment.Filename = String.Empty;
            }
            else
            {
                physicalFile = info.Path;
                attachment.Filename = Path.GetFileName(physicalFile);
            }
            attachment.PrivateSubType = StringUtils.NullToEmpty(info.SubType);
            attachment.ConnectionID = connection.ID;
            
            ConnectionStore.RemoveMetaData(connection);
            // The finally removes the temporary file whether or not Add throws; in the Path branch
            // tmp is still empty, File.Exists returns false and nothing is deleted.
            try
            {
                if (dataSource != null)
                {
                    dataSource.Attachment.Add(attachment, physicalFile);
                }
            }
            finally
            {
                if (File.Exists(tmp))
                    File.Delete(tmp);
            }

            return true;
        }


        /// <summary>
        /// Rebuilds the tree from scratch: events are suppressed, the list is prepared, the local
        /// data source, tree and special connections are reset, and only then are connections added
        /// one by one.
        /// </summary>
        private static void RefreshConnections(DataSource dataSource, Connection[] inputconnections)
        {
            SuppressAllEvents(true);
            inputconnections = PrepareConnections(inputconnections, false);

            // A null result from PrepareConnections is treated as an empty list, so the resets
            // below still run and leave an empty tree.
            if (inputconnections == null)
            {
                inputconnections = new Connection[0];
            }

            LocalDataSource.Reset(dataSource, false);

            ConnectionTree.Connections.Clear();

            SpecialConnections.Reset();

            foreach (Connection connection in inputconnections)
            {
                if (connection == null)
                {
                    continue;
                }

                // Connections flagged DisableDataSource are skipped entirely: they are neither
                // initialized nor added.
                if (connection.IntelligentCacheAction == IntelligentCacheAction.DisableDataSource)
                {
                    continue;
                }

                ConnectionInitializer.Initialize(dataSource, connection);

                connection.SetDefaultValueMetaData();

                // A port-forwarding connection is stored in SpecialConnections instead of the
                // tree; if several exist, the last one in the list wins.
                if (connection.ConnectionType == ConnectionType.PortForwarding)
                {
                    SpecialConnections.PortForwarding = connection;

                }
                else
                {
                    // Only an expired connection that still has a session gets the status text; an
                    // expired one without a session is left unchanged.
                    if (connection.MetaInformation.IsExpired)
                    {
                        if (ExpirationChecker.IsConnectionHasSession(connection))
                        {
                            connection.Status = LocalizedStrings.GetString(6573);
                        }
                    }

                    if (String.IsNullOrEmpty(connection.CreatedBy))
                    {
                        connection.CreatedBy = ConnectionDefaults.CreatedByUnknown;
                    }

                    if (connection.SharedTemplate)
                    {
                        ConnectionTree.Add(connection, false);
                    }
                    else
                    {
                        // For a connection in several groups the second argument is true only when
                        // GroupMain equals the first group: Groups ["A","B"] with GroupMain "A"
                        // gives true, with "B" gives false. One group or none always passes true.
                        if (connection.Groups.Length > 1)
                        {
                            string mainGroup = connection.Groups[0];

                            AddConnection(connection, connection.GroupMain == mainGroup);
                        }
                        else
                        {
                            AddConnection(connection, true);
                        }
                    }
                }
            }

            // Runs over the whole prepared array, including the entries skipped in the loop.
            ConnectionOrdering.RefreshIsPrivateVault(inputconnections, false);
        }

        /// <summary>
        /// Shows the wait progress only while loading, with a positive StartupDelay and outside
        /// console mode.
        /// </summary>
        private static void ShowStartupDelay()
        {
            if (!isLoading || AppOptions.Defaults.StartupDelay <= 0 || RuntimeMode.ConsoleMode)
            {
                return;
            }

            ProgressDisplay display = ApplicationState.ExpiryReporter;
            string message = AuthenticationMessages.InitialStartupDelay;
            if (progressCallback == null)
            {
                progressCallback = new Action(WaitStartupDelay);
            }
            display.ShowWaitProgress(message, progressCallback, null);
        }

        /// <summary>
        /// Returns null for a null connection, a type and subtype with no registered opener, or,
        /// when validate is set, a connection that cannot be opened; otherwise it prepares the
        /// connection using cached credentials.
        /// </summary>
        private static Connection ResolveConnection(Connection connection, bool validate, bool showThreadedConnectionError)
        {
            if (connection == null)
            {
                return null;
            }

            ConnectionTypeInfo opener = ConnectionTypeRegistry.GetOpenConnection(connection.ConnectionType, connection.ConnectionSubType);
            if (opener == null)
            {
                return null;
            }

            if (validate && !CanOpenConnection(connection))
            {
                return null;
            }

            return PrepareConnection(connection, showThreadedConnectionError, false, false, true, true, CredentialResolveMode.Cached);
        }

        /// <summary>
        /// Null or empty input gives a new empty array; with IgnoreFilter the same array instance
        /// is returned unfiltered; otherwise a new array holds the connections IsVisible accepts.
        /// </summary>
        private static Connection[] FilterVisible(Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return new Connection[0];
            }

            if (ApplicationState.Options.IgnoreFilter)
            {
                return connections;
            }

            if (connectionFilter == null)
            {
                connectionFilter = new Func<Connection, bool>(IsVisible);
            }

            return connections.Where(connectionFilter).ToArray();
        }

        /// <summary>
        /// Administrators get the input back unchanged. Other users are filtered by edit-mode
        /// groups when the flag is set, or by read groups for their user ID; with no user ID the
        /// group list stays empty.
        /// </summary>
        private static Connection[] FilterByUserSecurity(Connection[] connections, bool addmetaInfoToChildNotDirectory)
        {
            SecurityFilter filter = new SecurityFilter();

            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return new Connection[0];
            }

            if (CurrentUser.IsAdministrator)
            {
                return connections;
            }

            filter.SecurityGroupIDs = new Guid[0];
            if (CurrentUser.UserInfoID != null)
            {
                if (addmetaInfoToChildNotDirectory)
                {
                    filter.SecurityGroupIDs = CurrentUser.GetSecurityGroupIDForEditMode();
                }
                else
                {
                    filter.SecurityGroupIDs = CurrentUser.GetSecurityGroupIDForRead(CurrentUser.UserInfoID.Value);
                }
            }

            return connections.Where(filter.IsAllowed).ToArray();
        }

        /// <summary>
        /// Works on a copy, final, so the input array is not modified. The security-group directory
        /// view comes from the local data source in edit mode, or from the current data source with
        /// the local one as fallback.
        /// </summary>
        private static Connection[] ApplySecurityGroups(Connection[] connections, bool addmetaInfoToChildNotDirectory)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return new Connection[0];
            }

            if (CurrentUser.IsAdministrator)
            {
                return connections;
            }

            System.Collections.Generic.List<Connection> final = connections.ToList();

            Connection[] source;
            if (addmetaInfoToChildNotDirectory)
            {
                source = LocalDataSource.GetDataConnectionsSecurityGroupDirectoryView();
            }
            else
            {
                source = CurrentDataSource.GetDataConnectionsSecurityGroupDirectoryView();

                if (ArrayUtils.IsNullOrEmpty(source))
                {
                   source = LocalDataSource.GetDataConnectionsSecurityGroupDirectoryView();
                }
            }

            // Without any directory view the input is returned as is.
            if (ArrayUtils.IsNullOrEmpty(source))
            {
                return connections;
            }

            System.Guid[] secgroupIDs = new Guid[0];

            if (CurrentUser.UserInfoID != null)
            {
                if (addmetaInfoToChildNotDirectory)
                {
                    secgroupIDs = CurrentUser.GetSecurityGroupIDForEditMode();
                }
                else
                {
                    secgroupIDs = CurrentUser.GetSecurityGroupIDForRead(CurrentUser.UserInfoID.Value);
                }
            }

            // Only entries that inherit a security group the user may not view are passed to
            // RefreshConnectionWithParents together with final; that call decides what final holds
            // when it is returned.
            foreach (Connection groupEntry in source)
            {
                if (!groupEntry.SecurityGroupInherited)
                {
                    continue;
                }

                if (CurrentUser.AllowUserViewSecurityGroup(groupEntry.SecurityGroup, secgroupIDs))
                {
                    continue;
                }

                RefreshConnectionWithParents(groupEntry, final, false);
            }

            return final.ToArray();
        }

        /// <summary>
        /// Applies the security-group pass and then the per-user filter, in that order. The offline
        /// log entry is written only when the flag is not set.
        /// </summary>
        private static Connection[] GetAccessibleConnections(Connection[] connections, bool addmetaInfoToChildNotDirectory = false)
        {
            if (LocalDataSource.IsOfflineMode && !addmetaInfoToChildNotDirectory)
            {
                ErrorLogger.Log(LocalizedStrings.GetString(7029));
            }

            // Any exception from either filter, including a NullReferenceException for a null
            // array, is logged and yields an empty array rather than a partial list.
            try
            {
                if (connections.Length == 0)
                {
                    return new Connection[0];
                }

                connections = ApplySecurityGroups(connections, addmetaInfoToChildNotDirectory);
                return FilterByUserSecurity(connections, addmetaInfoToChildNotDirectory);
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ex, true);
                return new Connection[0];
            }
        }

        private static Connection ResolveJumpHost(Connection connection)
        {
            // For an existing VPN session the passed connection's VPN mode is set to None before
            // returning, whether or not the session is found; the session is returned only if it
            // exists and is valid.
            if (connection.VPN.Application == VPNApplication.ExistingSession)
            {
                Connection vpnConnection = FindConnection(connection.VPN.ExistingSessionID);
                connection.VPN.Mode = VPNMode.None;
                if (vpnConnection != null && ConnectionValidator.IsValid(vpnConnection))
                {
                    return vpnConnection;
                }
                return null;
            }

            switch (connection.Jump.JumpType)
            {
                // Walks the parents in reverse of the order GetParents returns. The first
                // jump-host parent is returned; a parent with an Existing jump returns its target,
                // unless that target is the connection itself; an Inherited parent moves on; any
                // other jump type ends the search with null.
                case JumpType.Inherited:
                    List<Connection> parents = ConnectionStore.GetParents(connection, true, false).ToList();
                    parents.Reverse();
                    foreach (Connection parent in parents)
                    {
                        if (parent.MetaInformation.IsJumpHost)
                        {
                            return parent;
                        }

                        switch (parent.Jump.JumpType)
                        {
                            case JumpType.Existing:
                                if (parent.Jump.ConnectionID == connection.ID)
                                {
                                    return null;
                                }
                                return FindConnection(parent.Jump.ConnectionID, null);

                            case JumpType.Inherited:
                                continue;
                        }

                        return null;
                    }
                    return null;

                // An Existing jump is looked up by its ID directly; every other jump type yields
                // null.
                case JumpType.Existing:
                    return FindConnection(connection.Jump.ConnectionID, null);
            }

            return null;
        }

        /// <summary>
        /// Cuts the value at the first ordinal match of the localized separator: for separator s,
        /// "AsB" gives "A". Null, empty or separator-free values come back unchanged.
        /// </summary>
        private static string StripSuffix(string value)
        {
            string separator = LocalizedStrings.GetString(99);
            if (String.IsNullOrEmpty(value) || !value.Contains(separator))
            {
                return value;
            }

            int index = value.IndexOf(separator, StringComparison.Ordinal);
            return value.Substring(0, index);
        }

        /// <summary>
        /// Empty when no session name is set; otherwise the localized prefix followed by the name.
        /// </summary>
        private static string GetSessionLabel()
        {
            if (String.IsNullOrEmpty(SessionInfo.SessionName))
            {
                return String.Empty;
            }

            return LocalizedStrings.GetString(7116) + SessionInfo.SessionName;
        }

        /// <summary>
        /// Looks up a weakly held connection under a lock on the dictionary itself. A null cache
        /// returns null.
        /// </summary>
        private static Connection GetCachedConnection(Dictionary<string, WeakReference> cache, string key)
        {
            if (cache == null)
            {
                return null;
            }

            lock (cache)
            {
                try
                {
                    WeakReference reference;
                    if (cache.TryGetValue(key, out reference))
                    {
                        // A live target that is not a Connection, or one collected after IsAlive
                        // was checked, still gives null through the "as" cast.
                        if (reference != null && reference.IsAlive)
                        {
                            return reference.Target as Connection;
                        }

                        // Dead or null references are removed so later lookups for that key miss
                        // at once.
                        cache.Remove(key);
                    }
                }
                catch (KeyNotFoundException)
                {
                }
            }

            return null;
        }

        private static List<Connection> GetConnections(DataSource dataSource)
        {
            // Returns null, not an empty list, while the local data source is not initialized.
            if (!LocalDataSource.IsInitialized)
            {
                return null;
            }

            MessageLogger.Log(LocalizedStrings.GetString(7123), DebugLevel.DataSource);
            return LocalDataSource.GetConnections(dataSource);
        }

        /// <summary>
        /// Any failure other than CriticalException or AbortException counts as available and
        /// returns true.
        /// </summary>
        private static bool IsSourceAvailable(DataSource dataSource)
        {
            try
            {
                return dataSource.CheckAccess();
            }
            catch (CriticalException)
            {
                throw;
            }
            catch (AbortException)
            {
                throw;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Null or disabled sources are unreachable; any other failure is reported and counted as
        /// unreachable.
        /// </summary>
        private static bool IsSourceReachable(DataSource dataSource)
        {
            if (dataSource == null)
                return false;

            if (dataSource.IsDisabled)
                return false;

            try
            {
                return dataSource.IsSourceReachable();
            }
            catch (CriticalException)
            {
                throw;
            }
            catch (AbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorLogger.ReportException(ex);
                return false;
            }
        }

        /// <summary>
        /// The status is set to active only when activation succeeds; other failures return false
        /// without being reported.
        /// </summary>
        private static bool TryActivateSource(DataSource dataSource)
        {
            try
            {
				if (dataSource.TryActivateSource ())
				{
					dataSource.Status = DataSource.ActiveStatus;
					return true;				
				}

				return false;
            }
            catch (CriticalException)
            {
                throw;
            }
            catch (AbortException)
            {
                throw;
            }
            catch
            {
                return false;
            }
        }

        private static void OnDataChanged(DataSource sender, EventArgs e)
        {
            // The handler is copied to a local before the null check so an unsubscribe between the
            // check and the call cannot cause a null invocation.
            var connectionListRefreshed = dataChanged;
            if (connectionListRefreshed != null)
            {
                connectionListRefreshed(sender, e);
            }

            // The data-source manager is notified even when no handler is subscribed.
            DataSourceManager.RaiseDataChanged();
        }

        private static bool IsTabbedOpenMode(OpenConnectionMode mode)
        {
            // True only for New, ExplorerDuplicate and ExplorerDuplicateFloating.
            return mode == OpenConnectionMode.New || mode == OpenConnectionMode.ExplorerDuplicate || mode == OpenConnectionMode.ExplorerDuplicateFloating;
        }

        private static void ApplyOpenParameters(OpenConnectionParameter parameter, OpenOptions openConnectionParam)
        {
           
        }

        /// <summary>
        /// Does nothing for a null connection.
        /// </summary>
        private static void ReloadConnection(Connection connection, bool reload)
        {
            RefreshContext context = new RefreshContext();
            context.Connection = connection;
            context.Reload = reload;
            if (context.Connection == null)
            {
                return;
            }

            // The cached entries matching the connection are captured before the cache changes, so
            // they can be released after the new entry is added or refreshed.
            List<Connection> previous = connectionCache.Connections.Where(context.Matches).ToList();

            // A connection with no cache action is added directly; otherwise it is refreshed only
            // when ShouldRefresh allows it.
            if (context.Connection.IntelligentCacheAction == IntelligentCacheAction.None)
            {
                connectionCache.Add(context.Connection);
            }
            else if (ShouldRefresh(context.Connection, false))
            {
                RefreshConnectionWithParents(context.Connection, connectionCache, true);
            }

            if (connectionAction == null)
            {
                connectionAction = new Action<Connection>(ReleaseConnection);
            }
            previous.ForEach(connectionAction);

            if (context.Reload)
            {
                LocalDataSource.Reload(context.Connection);
            }

            // A DisableDataSource connection is disposed last, after the earlier entries have been
            // released and any reload has run.
            if (context.Connection.IntelligentCacheAction == IntelligentCacheAction.DisableDataSource)
            {
                context.Connection.Dispose();
            }
        }
    }
}

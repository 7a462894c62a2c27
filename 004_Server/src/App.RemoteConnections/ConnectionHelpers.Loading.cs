/*
 * Loads a data source's connections into the shared static connection cache, keeps that cache
 * sorted and counted, and saves offline edits back into it. LoadDataSource is the entry point. In
 * offline mode it only reloads from the local store when the source changed or the cache is empty.
 * Otherwise it activates the source, clears views where needed and runs the load, directly or
 * behind a wait dialog. Its finally block puts accessible connections back into the cache, deletes
 * the previous entries, refreshes, and restarts auto-refresh when IsReady. The methods share
 * static state such as connectionCache, loadedDataSourceId, isLoading, IsReady and
 * autoRefreshTimer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;

namespace App.RemoteConnections
{
    public static partial class ConnectionHelpers
    {
        /// <summary>
        /// Delegates to the list-based overload over the cache's connections and refreshes the
        /// cache only when that overload returns true.
        /// </summary>
        private static void RefreshConnectionWithParents(Connection connection, ConnectionCache cache, bool allChilds = false)
        {
            if (RefreshConnectionWithParents(connection, cache.Connections, allChilds))
            {
                cache.Refresh();
            }
        }

        /// <summary>
        /// Skips the refresh while the current source has refresh suspended or the cache is already
        /// updating, so batch work does not trigger repeated refreshes.
        /// </summary>
        private static void RefreshStoreIfEnabled()
        {
            if (!CurrentDataSource.IsRefreshSuspended && !connectionCache.IsUpdating)
            {
                connectionCache.Refresh();
            }
        }

        private static void SaveConnection(DataSource dataSource, Connection connection, bool refreshView)
        {
            // Saving here applies only in offline mode; online the method returns without touching
            // the connection.
            if (!LocalDataSource.IsOfflineMode)
            {
                return;
            }

            if (LocalDataSource.CanSaveOffline)
            {
                // Entries already marked Add or Delete keep that action, so a pending offline
                // insert or delete is not turned into an Update; all others are stamped with the
                // current user and local time.
                if (connection.OfflineAction != OfflineAction.Add && connection.OfflineAction != OfflineAction.Delete)
                {
                    connection.UpdatedBy = CurrentUser.CurrentUserName;
                    connection.UpdateDateTime = DateTime.Now;
                    connection.OfflineAction = OfflineAction.Update;
                }

                LocalDataSource.SaveConnection(connection, dataSource, false);
                ConnectionValidator.IndexConnection(connection);

                // When expanding this one connection yields more than one entry, the cached copies
                // of the same entry are replaced by the expanded set. The old copies are collected
                // before RemoveAll so they can still be detached afterwards.
                Connection[] expanded = ExpandGroupedConnections(new Connection[] { connection });
                if (expanded != null && expanded.Length > 1)
                {
                    Connection[] previous = connectionCache.Connections.Where(c => IsSameEntry(c, connection)).ToArray();
                    connectionCache.RemoveAll(c => IsSameEntry(c, connection));
                    previous.ForEach(DetachConnection);
                    connectionCache.AddRange(expanded);
                }

                RefreshStoreIfEnabled();

                // A deleted entry triggers a full reload from the current data source instead of
                // an in-place cache edit.
                if (connection.OfflineAction == OfflineAction.Delete)
                {
                    LoadConnectionsFromDataSource(DataSourceManager.Current, true);
                }

                LocalDataSource.Flush();

                if (refreshView)
                {
                    ApplicationState.ExpiryReporter.Navigator.Refresh(true);
                }
            }
        }

        /// <summary>
        /// Replaces any entry under the same key, so a key holds at most one weak reference, which
        /// does not keep the connection alive. Locking on the dictionary serialises writers that
        /// lock the same object. A null dictionary is ignored.
        /// </summary>
        private static void AddWeakReference(Dictionary<string, WeakReference> cache, string key, Connection session)
        {
            if (cache == null) return;
            lock (cache)
            {
                if (cache.ContainsKey(key))
                {
                    cache.Remove(key);
                }
                cache.Add(key, new WeakReference(session));
            }
        }

        private static void CountConnections()
        {
            // Every counter is reset first, so each call is a full recount, not an increment.
            SessionCount = GroupCount = CredentialCount = DataEntryCount = DocumentCount = ContactCount = SessionScriptToolCount = SubConnectionCount = ItemCount = 0;

            try
            {
                // Iterates the array from ToArray rather than the cache itself, and null slots are
                // skipped.
                foreach (Connection session in connectionCache.ToArray())
                {
                    if (session == null)
                    {
                        continue;
                    }
                    // Children are added before the quick-connect check, so SubConnectionCount
                    // includes children of quick-connect entries even though those entries are
                    // otherwise not counted.
                    SubConnectionCount += session.Children.Length;
                    if (session.ConnectionType == ConnectionType.QuickConnect)
                    {
                        continue;
                    }

                    // Shared templates are left out of ItemCount but still fall through to the
                    // category checks below.
                    if (!session.SharedTemplate)
                    {
                        ItemCount++;
                    }

                    // The else-if chain puts each entry into at most one category, and the first
                    // match wins. For example, an entry that passes both IsGroup and IsSession
                    // counts only as a group. Entries matching none of the checks appear only in
                    // ItemCount.
                    if (IsGroup(session, true))
                    {
                        GroupCount++;
                    }
                    else if (IsCredentialEntry(session, true))
                    {
                        CredentialCount++;
                    }
                    else if (IsDataEntry(session, true))
                    {
                        DataEntryCount++;
                    }
                    else if (IsSession(session, true))
                    {
                        SessionCount++;
                    }
                    else if (IsScriptTool(session, true))
                    {
                        SessionScriptToolCount++;
                    }
                    else if (IsDocument(session, true))
                    {
                        DocumentCount++;
                    }
                    else if (IsContact(session, true))
                    {
                        ContactCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the counters keep whatever partial totals they had reached.
                ErrorLogger.LogException(ex);
            }
        }

        private static void SortConnections(List<Connection> source)
        {
            // A configured DefaultSort takes precedence. CompareConnections is used only when it
            // is null.
            Comparison<Connection> comparison = DefaultSort ?? new Comparison<Connection>(CompareConnections);

            try
            {
                source.Sort(comparison);
                // The counts are recomputed from the cache, not from the list just sorted.
                CountConnections();
            }
            catch (Exception ex)
            {
                ErrorLogger.LogException(ex);
            }
        }

        private static void StartAutoRefresh()
        {
            if (!CurrentDataSource.IsAutoRefreshSupported)
                return;
            int interval = CurrentDataSource.AutoRefreshInterval;
            // Intervals below 30 seconds are raised to 30. For example, a configured 10 becomes
            // 30000 ms, while 120 becomes 120000 ms.
            if (interval < 30)
            {
                interval = 30;
            }

            autoRefreshTimer.Interval = interval * 1000;
            // Removing before adding keeps exactly one subscription across repeated calls, because
            // removing a handler that is not attached does nothing.
            autoRefreshTimer.Elapsed -= OnRefreshTimerElapsed;
            autoRefreshTimer.Elapsed += OnRefreshTimerElapsed;

            Scheduler.Dispatch(EnableAutoRefresh, false);
        }

        /// <summary>
        /// Returns Default for null inputs and excluded sessions. A SessionEntry whose process was
        /// not checked gets the type-specific mode at once. Otherwise the type-specific mode is
        /// returned only when the use case's process has stopped and is not this application's own
        /// process. Any error is logged and Default is returned.
        /// </summary>
        private static ConnectionLogCloseMode GetConnectionLogCloseMode(Connection session, OpenOptions useCase)
        {
            if (session == null || useCase == null || session.ExludeFromOpenedSession)
            {
                return ConnectionLogCloseMode.Default;
            }

            SessionEntry useCaseClose = useCase as SessionEntry;
            if (useCaseClose != null && !useCaseClose.ProcessChecked)
            {
                return ConnectionTypeRegistry.GetLogCloseMode(session.ConnectionType, session.ConnectionSubType);
            }

            try
            {
                if (useCase.Process != null)
                {
                    if (!ProcessHelper.IsProcessIdRunning(useCase.Process))
                    {
                        // A stopped process whose id equals the current process id is not treated
                        // as a closed external session, so the result falls back to Default.
                        if (useCase.Process.Id != SessionInfo.CurrentProcess.Id)
                        {
                            return ConnectionTypeRegistry.GetLogCloseMode(session.ConnectionType, session.ConnectionSubType);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.LogException(ex);
            }
            return ConnectionLogCloseMode.Default;
        }

        /// <summary>
        /// Lets the registered type handler substitute another connection. Types with no registry
        /// entry return the session unchanged.
        /// </summary>
        private static Connection ResolveConnection(Connection session)
        {
            ConnectionTypeInfo typeInfo = ConnectionTypeRegistry.GetTypeInfo(session.ConnectionType, session.ConnectionSubType);
            return typeInfo == null ? session : typeInfo.ResolveConnection(session);
        }

        /// <summary>
        /// Deletes from the local store only when a list was captured and IsReady is set. A
        /// CriticalException makes the sources read-only, disables the data source, clears IsReady
        /// and nulls loadedDataSourceId. Because LoadDataSource calls this after recording the id,
        /// the null remains and the next load sees the source as changed.
        /// </summary>
        private static void ApplyConnectionsSafely(DataSource dataSource, List<Connection> toDelete)
        {
            if (toDelete != null && IsReady)
            {
                try
                {
                    LocalDataSource.DeleteConnections(toDelete, true);
                }
                catch (CriticalException)
                {
                    SetSourcesReadOnlyState(true);
                    dataSource.IsDisabled = true;
                    IsReady = false;
                    loadedDataSourceId = null;
                }
            }
        }

        /// <summary>
        /// An empty maximum means no upper limit. For example, application 5.2 against maximum
        /// "5.1" shows the error, launches the installer if a path is given, and returns false for
        /// non-administrators. Administrators see the error but proceed.
        /// </summary>
        private static bool CheckMaximumVersion(string maximalVersion, string installerPath)
        {
            if (!string.IsNullOrEmpty(maximalVersion))
            {
                if (new Version(ApplicationState.ApplicationVersion.VersionNumber) > new Version(maximalVersion))
                {
                    if (string.IsNullOrEmpty(DataSourceSettings.MaximalMacVersionMessage))
                    {
                        ApplicationState.ExpiryReporter.ShowError(string.Format(AuthenticationMessages.DataSourceMaximalVersionCheckFailed, maximalVersion, CurrentDataSource.Name), false);
                    }
                    else
                    {
                        ApplicationState.ExpiryReporter.ShowError(DataSourceSettings.MaximalMacVersionMessage, false);
                    }

                    if (!string.IsNullOrEmpty(installerPath))
                    {
                        try
                        {
                            // Failures to start the installer are swallowed, so the error message
                            // already shown stays the only outcome.
                            Process.Start(installerPath);
                        }
                        catch
                        {
                        }
                    }

                    if (!CurrentUser.IsAdministrator)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Mirrors the maximum check with the comparison reversed. For example, application 4.9
        /// against minimum "5.0" is blocked for non-administrators, and an empty minimum imposes no
        /// bound.
        /// </summary>
        private static bool CheckMinimumVersion(string minimalVersion, string installerPath)
        {
            if (!string.IsNullOrEmpty(minimalVersion))
            {
                if (new Version(ApplicationState.ApplicationVersion.VersionNumber) < new Version(minimalVersion))
                {
                    if (string.IsNullOrEmpty(DataSourceSettings.MinimalMacVersionMessage))
                    {
                        ApplicationState.ExpiryReporter.ShowError(string.Format(AuthenticationMessages.DataSourceVersionCheckFailled, minimalVersion, CurrentDataSource.Name), false);
                    }
                    else
                    {
                        ApplicationState.ExpiryReporter.ShowError(DataSourceSettings.MinimalMacVersionMessage, false);
                    }

                    if (!string.IsNullOrEmpty(installerPath))
                    {
                        try
                        {
                            Process.Start(installerPath);
                        }
                        catch
                        {
                        }
                    }

                    if (!CurrentUser.IsAdministrator)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private static bool IsAlwaysAllowed()
        {
            return true;
        }

        /// <summary>
        /// Only RDMO data sources can pass, and any other type returns false. Enterprise and
        /// Professional subscriptions also need SupportsSubMode; without it the nag message is
        /// shown and the result is false.
        /// </summary>
        private static bool CheckEnterpriseSubscription(DataSource dataSource)
        {
            if (!(dataSource is RDMOConnectionDataSource rdmo))
            {
                return false;
            }

            if (!LicenseManager.SupportsSubMode
                 && (rdmo.SubscriptionType == RDMOSubscriptionType.Enterprise || rdmo.SubscriptionType == RDMOSubscriptionType.Professional))
            {
                bool re = LicenseManager.ShowNagMessage(string.Format(AuthenticationMessages.EnterpriseAndProRDMODatabasesAreOnlySupportedInTheXEdition, LicenseManager.EditionName));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when sessions were loaded, attached or previously cached. It also returns
        /// true after a CriticalException, with UserCancelled set. It returns false only in offline
        /// mode when nothing needed reloading, or when nothing was loaded, cached or attached.
        /// </summary>
        public static bool LoadDataSource(DataSource dataSource)
        {
            using (ProfilerScope.Profile(string.Format(@"OnConnectionSelected Datasource = ""{0}"" - (Type: {1}) - IsBusy ""{2}""", dataSource, dataSource.TypeName, GetSessionLabel()), true, ProfilerLevel.Normal))
            {
                // The timer stays off for the whole load. The finally block restarts it only when
                // IsReady holds at the end.
                autoRefreshTimer.Enabled = false;
                List<Connection> toDelete = null;
                try
                {
                    // Compared with the id of the last load. The finally block records this
                    // source's id on every exit, including failures and early returns.
                    bool dataSourceHasChanged = loadedDataSourceId != dataSource.ID.ToString();

                    if (LocalDataSource.IsOfflineMode)
                    {
                        // Because && binds tighter than ||, this reloads when (not loading and the
                        // source changed) or when the cache is null or empty.
                        if (!isLoading && dataSourceHasChanged || (connectionCache == null || connectionCache.Count == 0))
                        {
                            SetSourcesReadOnlyState(true);
                            loadedDataSourceId = string.Empty;
                            return LoadConnectionsFromDataSource(dataSource, true);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    ShowStartupDelay();

                    bool sessionsWasLoaded = true;
                    bool cacheExported = false;

                    // File sources without SupportsSubMode stop here as read-only.
                    // sessionsWasLoaded is still true, so the method returns true, and the finally
                    // block still runs.
                    if (dataSource.IsFile)
                    {
                        if (!LicenseManager.SupportsSubMode)
                        {
                            SetSourcesReadOnlyState(true);
                            return sessionsWasLoaded || cacheExported;
                        }
                    }

                    // needsLoad is true if activation succeeded or the source reports itself
                    // available, even when activation did not happen.
                    bool activated = TryActivateSource(dataSource);
                    bool needsLoad = activated || IsSourceAvailable(dataSource);

                    ErrorLogger.LogMessage(string.Format(@"RefreshSessionsFromDataSource Launched - Change {0}, Load {1}, Refresh {2}", dataSourceHasChanged, activated, needsLoad), DebugLevel.Full, false);

                    if (dataSourceHasChanged || needsLoad)
                    {
                        // The connections present before the load become toDelete, which the
                        // finally block passes to ApplyConnectionsSafely. Their presence alone
                        // makes the method return true.
                        toDelete = GetConnections(dataSource);
                        cacheExported = !toDelete.IsNullOrEmpty();
                        if (activated)
                        {
                            // Advanced sources reload permissions and synchronise the local store
                            // only when this call activated them.
                            if (dataSource.IsAdvancedDataSource)
                            {
                                CurrentUser.ReloadPermissions();
                                LocalDataSource.Synchronize(dataSource);
                            }
                        }

                        // The tree and special connections are cleared when the source changed,
                        // when it lacks intelligent caching, or when its memory cache is empty.
                        // Otherwise existing items are kept.
                        if (dataSourceHasChanged || (!dataSource.SupportIntelligentCaching || dataSource.IsSessionContainerEmtpy(DataSource.MemoryCache)))
                        {
                            SetSourcesReadOnlyState(true);
                            ConnectionTree.Items.Clear();
                            SpecialConnections.Reset();
                        }

                        Action actionLoad = () => PerformLoadConnectionsFromDataSource(dataSource, activated, needsLoad);
                        // While isLoading is set, the load runs behind a wait-progress dialog that
                        // names the source. Otherwise it runs inline on this thread.
                        if (isLoading)
                        {
                            ApplicationState.ExpiryReporter.ShowWaitProgress(AuthenticationMessages.LoadingSessionsFromDataSource + ConnectionDefaults.CharSpace + CurrentDataSource.Name, actionLoad, null);
                        }
                        else
                        {
                            actionLoad();
                        }
                    }
                    else
                    {
                        // This branch is reached when the source neither changed nor needs
                        // loading; nothing is reloaded.
                        ErrorLogger.LogMessage(@"RefreshSessionsFromDataSource Launched => IsFile", DebugLevel.Full, false);
                        sessionsWasLoaded = false;
                    }

                    // Attaching to a reachable source counts as loaded even when no reload
                    // happened above.
                    if (AttachConnections(dataSource))
                    {
                        sessionsWasLoaded = true;
                    }

                    return sessionsWasLoaded || cacheExported;
                }
                catch (CriticalException)
                {
                    IsReady = false;
                    dataSource.UserCancelled = true;
                    return true;
                }
                finally
                {
                    // The finally block runs after every return above, including the offline, file
                    // and critical-failure exits.
                    loadedDataSourceId = dataSource.ID.ToString();
                    if (connectionCache != null)
                    {
                        Connection[] forGroupCount = new Connection[] { };

                        // A disabled source contributes nothing unless it is in offline mode.
                        // Otherwise the cache is narrowed by access, then by the group filter, and
                        // quick-connect entries are removed.
                        if (!dataSource.IsDisabled || dataSource.IsOfflineMode)
                        {
                            forGroupCount = GetAccessibleConnections(connectionCache.ToArray(), LocalDataSource.IsOfflineMode);
                            forGroupCount = GroupFilter.GetAccessibleConnections(forGroupCount);
                            forGroupCount = FilterQuickConnect(forGroupCount);
                        }

                        // The read-only state is lifted before the filtered connections are added
                        // back.
                        SetSourcesReadOnlyState(false);

                        if (!forGroupCount.IsNullOrEmpty())
                        {
                            connectionCache.AddRange(forGroupCount);
                        }
                    }

                    // Deletion comes first, and it can clear IsReady. A critical failure there
                    // therefore skips EndLoadConnectionsFromDataSource and StartAutoRefresh below,
                    // leaving the timer off.
                    ApplyConnectionsSafely(dataSource, toDelete);
                    RefreshStoreIfEnabled();
                    CurrentUser.EndLoading();
                    isLoading = false;
                    Refresher.RefreshVisualFeedbacks();

                    if (IsReady)
                    {
                        LocalDataSource.EndLoadConnectionsFromDataSource();
                        StartAutoRefresh();
                    }
                }
            }
        }

        /// <summary>
        /// Only a reachable source is handled. Its security overrides are installed before each
        /// cached connection is attached, and the return value says whether attaching took place.
        /// </summary>
        private static bool AttachConnections(DataSource dataSource)
        {
            if (IsSourceReachable(dataSource))
            {
                using (ProfilerScope.Profile(LocalizedStrings.GetString(7412), true, ProfilerLevel.Normal))
                {
                    OverrideHelper.SecurityOverrides = dataSource.Security.GetOverrides();
                    connectionCache.Connections.ForEach(AttachConnection);
                    return true;
                }
            }

            return false;
        }
    }
}

/*
 * Helpers that act on connection objects and the current data source. PrepareConnection builds a
 * ready-to-use copy of a connection: it merges it, applies overrides, resolves credentials,
 * validates alternate hosts, applies host and display adjustments, then clones it. The refresh
 * methods reload the data source, save cache state after a load, and look up fresh instances of
 * connections by ID and group. SaveConnection picks the target data source, stamps audit fields
 * and writes, indexes and refreshes. Shared state such as CurrentDataSource, LocalDataSource and
 * the log-off flag connects these paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;

namespace App.RemoteConnections
{
	public static partial class ConnectionHelpers
	{
		/// <summary>
		/// Every input is prepared recursively with local credential resolution. The output array
		/// keeps the input's length and order, and a null input, or one that fails alternate-host
		/// validation, yields a null slot.
		/// </summary>
		public static Connection[] PrepareConnections(Connection[] connections, bool resolveCredentials, bool resolveVariables, bool resolveVpn, bool doDecrypt)
		{
			List<Connection> list = new List<Connection>();
			foreach (Connection con in connections)
			{
				Connection prepared = PrepareConnection(con, resolveCredentials, resolveVariables, resolveVpn, true, doDecrypt, CredentialResolveMode.Local);
				list.Add(prepared);
			}
			return list.ToArray();
		}

		/// <summary>
		/// The order of steps matters: overrides and credentials are applied to the object returned
		/// by the merge, and host, domain and user-name formatting run after credentials are filled
		/// in. The clone of the final state is what gets returned. Returns null for a null input or
		/// failed host validation.
		/// </summary>
		public static Connection PrepareConnection(Connection con, bool resolveCredentials, bool resolveVariables, bool resolveVpn, bool recursive = true, bool doDecrypt = true, CredentialResolveMode credentialResolveMode = CredentialResolveMode.Local)
		{
			if (con == null)
			{
				return null;
			}
			if (recursive)
			{
				// From here on every step acts on the object GetMergedConnection returns, not on
				// the reference that was passed in.
				con = con.GetMergedConnection(null);
			}
			if (resolveVpn && con.VPN.Mode == VPNMode.Module)
			{
				VpnHelper.ResetVpn(con);
			}
			OverrideHelper.ApplyOverrides(con, OverrideMode.Connection, doDecrypt);
			if (resolveCredentials)
			{
				CredentialHelper.ResolveCredential(con, con.CredentialConnectionID, CredentialRepositoryDestination.CredentialUserPassword, null, credentialResolveMode);
				// For both FortiClient VPN applications, the VPN credential is not resolved here.
				if (con.VPN.Application != VPNApplication.FortiClient && con.VPN.Application != VPNApplication.FortiClient6)
				{
					CredentialHelper.ResolveCredential(con, con.VPN.VPNCredentialConnectionID, CredentialRepositoryDestination.CredentialVPN, con.VPN.PrivateVaultSearchString, CredentialResolveMode.Local);
				}
				CredentialHelper.ResolveCredential(con, con.RDP.GatewayCredentialConnectionID, CredentialRepositoryDestination.CredentialRDGateway, con.RDP.GatewayPrivateVaultSearchString, CredentialResolveMode.Local);
				CredentialHelper.ResolveCredential(con, con.DataEntry.CredentialConnectionID, CredentialRepositoryDestination.CredentialDataEntry, null, CredentialResolveMode.Local);
				CredentialHelper.ResolveCredential(con, con.Putty.ProxyCredentialConnectionID, CredentialRepositoryDestination.Putty, null, CredentialResolveMode.Local);
			}
			if (resolveVariables)
			{
				// When validation fails, no further steps run and no clone is made.
				if (!ValidateAlternateHosts(con))
				{
					return null;
				}
			}
			ApplyRdpDisplaySettings(con);
			RefreshPrivateKeySupport(con);
			ResolveHostDomain(con);
			FormatHostUserName(con);
			// The macro is read before cloning and written back onto the clone, so the result
			// carries the prepared connection's value whatever the clone copies.
			string afterConnectionTypingMacro = con.Events.AfterConnectionTypingMacro;
			Connection resolvedConnection = ConnectionFactory.CloneConnection(false, false, con, 0);
			resolvedConnection.Events.AfterConnectionTypingMacro = afterConnectionTypingMacro;
			return resolvedConnection;
		}

		/// <summary>
		/// In the log-off state nothing is loaded: the data source is marked dirty and true is
		/// reported. Otherwise it loads once, and again if SyncDecider asks for it. Cache state and
		/// local connections are written only after a successful load. The result is true when a
		/// load succeeded or changes are still syncing.
		/// </summary>
		public static bool RefreshDataSource()
		{
			if (IsInLogOffState)
			{
				MarkDirty(true);
				return true;
			}
			bool loaded = LoadDataSource(CurrentDataSource);
			if (SyncDecider.ShouldRefresh(DataSourceContext.Current, CacheSettings.DefaultMode, LocalConnections))
			{
				loaded = LoadDataSource(CurrentDataSource);
			}
			if (loaded)
			{
				CacheWriter.SaveState(connectionCache.GetState());
				if (LocalDataSource.IsLoaded)
				{
					CacheWriter.SaveConnections(LocalDataSource.LocalConnections);
				}
			}
			AssignDataSourceIds();
			return loaded || DataManager.IsSyncingChanges;
		}

		/// <summary>
		/// A null connection refreshes the whole data source and returns no connections. A child
		/// connection refreshes its parent, then the child itself is looked up again by ID and
		/// group.
		/// </summary>
		public static RefreshResult RefreshConnection(Connection connection)
		{
			if (connection == null)
			{
				bool hasRefreshed = RefreshDataSource();
				return new RefreshResult(hasRefreshed);
			}
			if (connection.Parent != null)
			{
				RefreshResult refresh = RefreshConnections(new Connection[1] { connection.Parent });
				bool hasRefreshed = refresh.HasRefreshed;
				return new RefreshResult(hasRefreshed, FindConnection(connection.ID, connection.GroupMain));
			}
			return RefreshConnections(new Connection[1] { connection });
		}

		/// <summary>
		/// Virtual Azure Virtual Desktop group entries are passed through unchanged. Any other
		/// connection that FindConnection cannot locate after the reload is dropped, so the result
		/// can be shorter than the input.
		/// </summary>
		public static RefreshResult RefreshConnections(Connection[] connections)
		{
			bool hasRefreshed = RefreshDataSource();
			List<Connection> list = new List<Connection>();
			foreach (Connection connection in connections)
			{
				if (connection.ConnectionType == ConnectionType.AzureVirtualDesktop && connection.GroupDetails.IsVirtual)
				{
					list.Add(connection);
					continue;
				}
				Connection resolvedConnectionRefresh = FindConnection(connection.ID, connection.GroupMain);
				if (resolvedConnectionRefresh != null)
				{
					list.Add(resolvedConnectionRefresh);
				}
			}
			return new RefreshResult(hasRefreshed, list.ToArray());
		}

		public static void Reload()
		{
			CountConnections();
		}

		/// <summary>
		/// Stamps each pending connection with the current data source's ID.
		/// </summary>
		public static void AssignDataSourceIds()
		{
			Connection[] connections = PendingConnections;
			foreach (Connection connection in connections)
			{
				connection.DataSourceID = CurrentDataSource.ID;
			}
		}

		public static void Commit()
		{
			SaveDataSource(CurrentDataSource);
			DataSourceContext.Refresh();
		}

		public static void ResetState()
		{
			loadedDataSourceId = null;
			CurrentDataSource.Reset();
			SystemHelper.ResetState();
		}

		/// <summary>
		/// The data source is marked dirty and its connections are refreshed before the import.
		/// </summary>
		public static void ImportConnections(Connection[] connections)
		{
			MarkDirty(true);
			RefreshConnections(CurrentDataSource, connections);
			CurrentDataSource.ImportConnections(connections);
		}

		/// <summary>
		/// Auto switches to the local copy only if one exists, while Local always uses LocalCopy.
		/// Any other destination keeps ds.
		/// </summary>
		public static void SaveConnection(DataSource ds, Connection con, ConnectionDataSourceDestination savingDestination = ConnectionDataSourceDestination.Auto, bool saveSerialPort = true)
		{
			if (savingDestination == ConnectionDataSourceDestination.Auto)
			{
				if (LocalDataSource.HasLocalCopy)
				{
					ds = LocalDataSource.LocalCopy;
				}
			}
			else if (savingDestination == ConnectionDataSourceDestination.Local)
			{
				ds = LocalDataSource.LocalCopy;
			}
			// In offline mode the overload is called directly, so no expiry check, audit stamping,
			// indexing or store refresh happens.
			if (DataManager.IsOfflineMode)
			{
				SaveConnection(ds, con, saveSerialPort);
				return;
			}
			if (CurrentDataSource.IsExpired)
			{
				Application2.ExpiryReporter.Report();
				return;
			}
			// A connection with no creator gets creation fields only if it is not already found.
			// One that is found gets no stamp at all, and any connection with a creator gets
			// update fields.
			if (string.IsNullOrEmpty(con.CreatedBy))
			{
				Connection connection = FindConnection(con.ID, null);
				if (connection == null)
				{
					con.CreatedBy = SystemHelper.CurrentUserName;
					con.CreationDateTime = DateTime.Now;
				}
			}
			else
			{
				con.UpdatedBy = SystemHelper.CurrentUserName;
				con.UpdateDateTime = DateTime.Now;
			}
			ResolveDataEntryPassword(con, ds);
			AttachEmbeddedData(con, con.EmbeddedDataInfo, ds);
			ds.SaveConnection(con);
			CacheHelper.IndexConnection(con);
			RefreshStoreIfEnabled();
		}

		public static void UpdateSettings(DataSourceSettings settings)
		{
			CurrentDataSource.UpdateSettings(settings);
			Commit();
		}

		/// <summary>
		/// Returns the single non-blank line, untrimmed, and null when there are none or several.
		/// For example, "\n abc \n\n" gives " abc ", while "a\nb" gives null.
		/// </summary>
		public static string ExtractSingleLine(string connectionId, string credPath)
		{
			string[] array = StringUtils.SplitLines(credPath);
			List<string> list = new List<string>();
			foreach (string text in array)
			{
				if (!string.IsNullOrEmpty(text.Trim()))
				{
					list.Add(text);
				}
			}
			if (list.Count == 0)
			{
				return null;
			}
			if (list.Count == 1)
			{
				return list[0];
			}
			return null;
		}

		/// <summary>
		/// Resets per-type application choices from the app defaults and fixes several RDP, VNC and
		/// display flags. A few connection types then get extra adjustments.
		/// </summary>
		public static void ApplyDefaults(Connection connection, ConnectionType connectionType)
		{
			if (connection == null)
			{
				return;
			}
			connection.Ftp.Application = AppSettings.Defaults.DefaultFtpApplication;
			connection.LogMeIn.WebBrowserApplication = AppSettings.Defaults.DefaultLogMeInApplication;
			connection.VNC.VNCType = AppSettings.Defaults.DefaultVNCApplication;
			connection.WebBrowserApplication = AppSettings.Defaults.DefaultWebBrowserApplication;
			connection.OpenEmbedded = AppSettings.Defaults.DefaultOpenEmbedded;
			connection.UsesSerialPorts = false;
			connection.RDP.RedirectDirectX = false;
			connection.RDP.NetworkLevelAuthentication = true;
			connection.RDP.VideoPlaybackMode = RDPVideoPlaybackMode.Never;
			connection.VNC.VNCEmbeddedType = VNCEmbeddedType.VNCEmbedded11;
			if (connectionType == ConnectionType.LogMeInIT || connectionType == ConnectionType.LogMeIn || connectionType == ConnectionType.WebBrowser)
			{
				connection.DisplayMode = ConnectionDisplayMode.Embedded;
			}
			if (connectionType == ConnectionType.SshShell && EditionChecker.SupportsSubMode)
			{
				connection.SubMode = 2;
				connection.DisplayMode = ConnectionDisplayMode.Embedded;
			}
			connection.DesktopComposition = false;
			if (connectionType == ConnectionType.AmtKvm)
			{
				connection.Tools.IntelAMTIsSupported = true;
			}
		}

		/// <summary>
		/// Sort order: nulls first, and a matching ID and group counts as equal. Grouped
		/// connections come before ungrouped ones, then groups compare by name ignoring case. A
		/// higher SortPriority comes first, so priority 5 sorts before 1. Names compare either as
		/// plain strings or through NameComparer. Only the NameComparer path breaks ties by
		/// connection type.
		/// </summary>
		public static int CompareConnections(Connection a, Connection b)
		{
			if (ReferenceEquals(a, b))
			{
				return 0;
			}
			if (a == null)
			{
				if (b == null)
				{
					return 0;
				}
				return -1;
			}
			if (b == null)
			{
				return 1;
			}
			if (a.ID == b.ID && a.GroupMain == b.GroupMain)
			{
				return 0;
			}
			if (!string.IsNullOrEmpty(a.GroupMain) && string.IsNullOrEmpty(b.GroupMain))
			{
				return -1;
			}
			if (!string.IsNullOrEmpty(b.GroupMain) && string.IsNullOrEmpty(a.GroupMain))
			{
				return 1;
			}
			int result = string.Compare(StringUtils.NullToEmpty(a.GroupMain), StringUtils.NullToEmpty(b.GroupMain), StringComparison.CurrentCultureIgnoreCase);
			if (result != 0)
			{
				return result;
			}
			if (a.SortPriority != b.SortPriority)
			{
				return b.SortPriority.CompareTo(a.SortPriority);
			}
			if (AppSettings.Defaults.UseDefaultSort)
			{
				result = string.Compare(StringUtils.NullToEmpty(a.NameFormatted), StringUtils.NullToEmpty(b.NameFormatted), StringComparison.CurrentCultureIgnoreCase);
				return result;
			}
			result = NameComparer.CompareNames(StringUtils.NullToEmpty(a.NameFormatted), StringUtils.NullToEmpty(b.NameFormatted));
			if (result == 0)
			{
				return ((int)a.ConnectionType).CompareTo((int)b.ConnectionType);
			}
			return result;
		}

		/// <summary>
		/// For image documents, the file's bytes and name are stored on the connection and it is
		/// saved. Other types attach the file as embedded data. Only file-transfer connections then
		/// update Filename: the full path in embedded mode, otherwise just the name. The connection
		/// is saved only when the name actually changes, so "C:\d\a.pdf" against a stored "a.pdf"
		/// does not save.
		/// </summary>
		public static void SetDocumentFile(Connection con, string file)
		{
			if (string.IsNullOrEmpty(file))
			{
				return;
			}
			if (con.Document.DocumentType == DocumentConnectionType.Image)
			{
				con.Document.Data = FileUtils.ReadAllBytes(file);
				con.Document.Filename = Path.GetFileName(file);
				SaveConnection(DataSourceContext.Current, con);
				return;
			}
			EmbeddedDataInfo embeddedDataInfo = new EmbeddedDataInfo(file, string.Empty);
			bool attached = AttachEmbeddedData(con, embeddedDataInfo, DataSourceContext.Current);
			if (!attached || con.ConnectionType != ConnectionType.FileTransfer)
			{
				return;
			}
			string fileName = Path.GetFileName(file);
			if (!(con.Document.Filename == fileName) && !(con.Document.Filename == file))
			{
				con.Document.Filename = ((con.Document.DocumentDataMode == DocumentDataMode.Embedded) ? file : fileName);
				SaveConnection(DataSourceContext.Current, con);
			}
		}
	}
}

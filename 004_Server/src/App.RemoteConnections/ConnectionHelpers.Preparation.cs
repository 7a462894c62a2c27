/*
 * Prepares connections for opening. Per-entry steps check host reachability, apply default RDP
 * display and VPN gateway settings, derive the host domain and format the user name from it, route
 * jump entries through a copy of their parent host, validate a data source's access and license
 * settings, and expand entries that belong to several groups. The methods share static state:
 * AppSettings.Defaults, the data-source Settings, the session registry and the auto-refresh timer.
 * The ordering that matters is that FormatHostUserName reads HostDomain, which ResolveHostDomain
 * may set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App.RemoteConnections
{	
	public static partial class ConnectionHelpers
	{
		/// <summary>
		/// Returns false with a warning, leaving state untouched, when no host can be resolved;
		/// otherwise it returns the reachability result computed inside the wait-progress callback.
		/// </summary>
		private static bool CheckHostAvailability(Connection connection, ref HostAvailabilityState state)
		{
			string host = HostResolver.GetHost(connection);
			
			if (string.IsNullOrEmpty(host))
			{
				ConnectionNotifier.ShowWarning(ConnectionErrorMessages.UnableToDetectTheHostAvailability);
				return false;
			}
				
			// display progress
			HostAvailabilityState availability = state;
			bool response = false;
			
			UserNotifier.ShowWaitProgress(ProgressKind.Messages.CheckHostAvailability,
				() =>
				{
					response = ConnectionReachable(connection, ref availability);
					
				},
				null
			);
			
			state = availability;
			return response;
		}

		private static bool ValidateAlternateHosts(Connection connection)
		{
			if (ArrayUtils.IsNullOrEmpty(connection.AlternateHostList))
				return true;

			var hosts = new List<string>();
			if (!string.IsNullOrEmpty(connection.HostFull))
				hosts.Add(connection.HostFull);

			foreach (var host in connection.AlternateHostList)
			{
				if (!string.IsNullOrEmpty(host))
					hosts.Add(host);
			}

			if (hosts.Count < 2)
				return true;

			return true;
		}
		
		/// <summary>
		/// Null or empty input is returned as is. Hidden entries are dropped before group
		/// expansion, so copies are only made for visible ones. Only non-desktop lists also pass
		/// through both access filters and the substitution step.
		/// </summary>
		private static Connection[] PrepareConnections(Connection[] connections, bool isDesktopList = true)
		{
			if (connections == null || connections.Length == 0)
			{
				return connections;	
			}
			
			connections = FilterVisible(connections);
			connections = ExpandGroupedConnections(connections);

			if (!isDesktopList)
			{
				connections = GetAccessibleConnections(connections, false);
				connections = GroupFilter.GetAccessibleConnections(connections);
				connections = UseMacVersionForOpeningConnections(connections);

			}

			return connections;
		}
		
		/// <summary>
		/// Applies only to RDPConfigured entries. A default mode of None keeps the entry's own
		/// display settings, and the monitor is copied only together with the mode.
		/// </summary>
		private static void ApplyRdpDisplaySettings(Connection connection)
		{
			if (connection.ConnectionType != ConnectionType.RDPConfigured)
				return;

			if (AppSettings.Defaults.RDPDisplayMode != ConnectionDisplayMode.None)
			{
				connection.DisplayMode = AppSettings.Defaults.RDPDisplayMode;
				connection.DisplayMonitor = AppSettings.Defaults.RDPDisplayMonitor;
			}
		}

		/// <summary>
		/// Does nothing unless the host-override flag or an override type is set, or when the host
		/// or its extracted name is empty. The flag takes precedence over MetaInformation. In every
		/// branch an empty derived domain leaves HostDomain unchanged.
		/// </summary>
		private static void ResolveHostDomain(Connection connection)
		{
			if (!connection.DomainHostOverride && connection.DomainOverrideType == DomainOverrideType.None)
				return;

			if (String.IsNullOrEmpty(connection.Host)) return;

			string host = HostUtils.ExtractHostName(connection.Host, true);

			if (string.IsNullOrEmpty(host))
				return;
			
			if (connection.DomainHostOverride || connection.DomainOverrideType == DomainOverrideType.HostAddress)
			{
				string domain = StripSuffix(host);
				
				if (!string.IsNullOrEmpty(domain))
				{
					connection.HostDomain = domain;
				}
		                
				return;
			}
			
			if (connection.DomainOverrideType == DomainOverrideType.MetaInformation)
			{
				if (!string.IsNullOrEmpty(connection.MetaInformation.Domain))
				{
					connection.HostDomain = connection.MetaInformation.Domain;
				}
			
				return;
			}
		}
		
		/// <summary>
		/// Limited to RDPConfigured entries. The VPN credential ID is read before ResolveGateway
		/// runs, and that earlier value is what credential resolution receives.
		/// </summary>
		private static void ApplyVpnGateway(Connection connection)
		{
			if (connection.ConnectionType != ConnectionType.RDPConfigured)
				return;
			
			if (!string.IsNullOrEmpty(connection.VPN.ExistingGatewayID))
			{
				string previousVpnCredentialId = connection.VPN.VPNCredentialConnectionID;
				VpnService.ResolveGateway(connection, connection.VPN.ExistingGatewayID);
				CredentialService.ResolveCredential(connection, previousVpnCredentialId, CredentialRepositoryDestination.VPN, null, CredentialResolveMode.Prompt);
			}
			
			// When PingForGateway is on, a reachable host switches the entry to always use a
			// specific gateway profile; an unreachable host leaves the gateway settings as they
			// were.
			if (!connection.RDP.PingForGateway)
			    	return;
			
			bool hostReachable = HostUtils.IsReachable(connection.GetEffectiveHost());
			
			if (!hostReachable)
				return;
			
			connection.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.SpecificProfile;
			connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.AlwaysUseGatewayServer;
			
		}

        /// <summary>
        /// Returns false, with result null, when jump is disabled in the gateway settings, the
        /// license is not Pro, the entry is not a jump, or the parent is missing or not
        /// RDPConfigured, so the caller can open it normally. Otherwise it returns true with the
        /// parent's open result.
        /// </summary>
        private static bool TryOpenJumpConnection(Connection connection, OpenConnectionParameter connectionParameter, out OpenResult result)
        {
					result = null;

					if (!GatewayConfig.Settings.DisableRdmAgentAndJump)
					{
							if (!LicenseManager.IsPro)
								return false;

							if (!connection.IsJump)
								return false;
					
							Connection parentConnection = ResolveJumpHost(connection);
					
							if (parentConnection == null || parentConnection.ConnectionType != ConnectionType.RDPConfigured)
								return false;
					
							//esure the connection is not in jump mode, parentconnection will spawn a new jump connection if needed.
							connection.Jump.JumpType = JumpType.None;
					
							// The parent is edited on a copy, so resetting its JumpType and,
							// later, AllowMultipleConnections does not touch the resolved parent
							// instance.
							parentConnection = parentConnection.Copy(true, false);
							parentConnection.Jump.JumpType = JumpType.None;
					
							connectionParameter.Mode = OpenConnectionMode.Normal;
							connectionParameter.Jump = connection;
							connection.JumpCommand.ParentConnection = parentConnection;
							connection.JumpCommand.DataSourceID = DataSourceId;
					
							if (connection.VPN.Application == VPNApplication.NCPEntryClient)
							{
								string entryClientConnectionID = connection.VPN.ExistingSessionID;
									
								if (!string.IsNullOrEmpty(entryClientConnectionID))
								{
										//we need to override the vpn parameters by those of the entryclient
										//create a new instance since we change the parameters, do not save those changes
										Connection entryClientConnection = FindConnectionById(entryClientConnectionID);
									
										if (entryClientConnection != null)
										{
											// The prepared entry-client copy takes the jump
											// entry's close and group settings, then its whole VPN
											// object replaces the jump entry's VPN.
											entryClientConnection = PrepareConnection(entryClientConnection, true, false, true, true, true, CredentialResolveMode.Prompt);
											entryClientConnection.VPN.Enabled = true;
											entryClientConnection.VPN.AutoClose = connection.VPN.AutoClose;
											entryClientConnection.VPN.CloseMode = connection.VPN.CloseMode;
											entryClientConnection.VPN.VPNGroupName = connection.VPN.VPNGroupName;
											connection.VPN = entryClientConnection.VPN;
										}
								}
							}
					
							// With JumpForceNewSession a new parent session is always opened.
							// Otherwise a session already registered under the parent's ID is
							// reused and nothing new is opened.
							if (parentConnection.MetaInformation.JumpForceNewSession)
							{
								parentConnection.MetaInformation.AllowMultipleConnections = DefaultBoolean.True;		// ensure new connection can be created with empty descriptor
								result = OpenConnection(parentConnection, connectionParameter);
								return true;
							}
							else
							{
								ConnectionResultHolder runningConnection = SessionRegistry.Find(parentConnection.ID);

								if (runningConnection != null)
								{
									result = runningConnection.ConnectionResult;
									return true;
								}
								else
								{
									result = OpenConnection(parentConnection, connectionParameter);
									return true;
								}
							}
					}
					return false;
        }

		private static Connection[] ReturnNullConnections(Connection[] connections)
		{
			return null;
		}

		/// <summary>
		/// A no-op when no handler is found for the connection or the handler reports no
		/// private-key support.
		/// </summary>
		private static void RefreshPrivateKeySupport(Connection connection)
		{
			PrivateKeyHandler handler = HostResolver.Find(connection);

			if (handler == null || !handler.SupportPrivateKey)
				return;

			handler.RefreshPrivateKeySupport(connection);
		}
		
		/// <summary>
		/// The domain passed to the formatter is whatever HostDomain holds at call time, so
		/// ResolveHostDomain has to run first for a derived domain to be used. Empty user names are
		/// left alone.
		/// </summary>
		private static void FormatHostUserName(Connection connection)
		{
			string userName = connection.HostUserName;
			
			if (string.IsNullOrEmpty(userName))
				return;
				
			connection.HostUserName = UserNameFormatter.Format(userName, connection.HostDomain, connection.UserNameFormat);
		}

		/// <summary>
		/// A null Settings returns true at once and skips the gateway refresh and every license
		/// step. Each refusal or failed version check stops at the first failure and returns false.
		/// Version bounds are not checked when PowerShellDetector reports PowerShell.
		/// </summary>
		private static bool ValidateDataSourceAccess(DataSource dataSource)
		{
			if (Settings == null)
				return true;

			if (AppContext.Features.SupportsManagerClients)
			{
				if (!Settings.AllowAccessMacRDM)
				{
					UserNotifier.ShowMessageBox(ConnectionErrorMessages.ConnectionRefusedTheDataSourceRefusesConnectionsFromTheWindowsRDMClient, false);
					return false;
				}
			}

			if (AppContext.Features.SupportsVaultClients)
			{
				if (!Settings.AllowAccessMacPVM)
				{
					UserNotifier.ShowMessageBox(ConnectionErrorMessages.ConnectionRefusedTheDataSourceRefusesConnectionsFromTheWindowsPVMClient, false);
					return false;
				}
			}

			if (Settings.CheckMinimalVersionMac)
			{
				if (!PowerShellDetector.IsPowerShell)
				{
					if (AppContext.Features.SupportsManagerClients)
					{
						if (!CheckMinimumVersion(Settings.RDMMinimalVersionMac, Settings.RDMInstallerPathMac))
							return false;
					}

					if (AppContext.Features.SupportsVaultClients)
					{
						if (!CheckMinimumVersion(Settings.PVMMinimalVersionMac, Settings.PVMInstallerPathMac))
							return false;
					}
				}
			}

			if (Settings.CheckMaximalVersionMac)
			{
				if (!PowerShellDetector.IsPowerShell)
				{
					if (AppContext.Features.SupportsManagerClients)
					{
						if (!CheckMaximumVersion(Settings.RDMMaximalVersionMac, Settings.RDMInstallerPathMac))
							return false;
					}

					if (AppContext.Features.SupportsVaultClients)
					{
						if (!CheckMaximumVersion(Settings.PVMMaximalVersionMac, Settings.PVMInstallerPathMac))
							return false;
					}
				}
			}
			
			GatewayConfig.Refresh();
			GatewayConfig.UpdateSerialForRegister(Settings, dataSource);

			// A trial installation temporarily registers with the data-source serial.
			// AlreadyRegistered restores the previous serial, and a final Register(true) runs in
			// both cases. A non-trial installation adopts the data-source serial only when its
			// maintenance date is later. For example, a current date in 2022 against a data-source
			// date in 2024 switches serials, while a missing data-source date never does.
			if (!string.IsNullOrEmpty(Settings.Serial))
			{
				DateTime? currentSerialMaintenanceDate = LicenseManager.GetMaintenanceDate(AppSettings.Defaults.RegistrationSerial, true);
				DateTime? dsSerialMaintenanceDate = LicenseManager.GetMaintenanceDate(Settings.Serial, false); //no need to skip since that should have been already done.

				if (LicenseManager.IsTrial)
				{
					string tempSerial = AppSettings.Defaults.RegistrationSerial;
					AppSettings.Defaults.RegistrationSerial = Settings.Serial;
					AppSettings.Defaults.RegistrationName = string.Empty;

					switch (LicenseManager.Register(false))
					{
						case RegistrationError.Success:
							{
								AppSettings.Defaults.RegistrationSerial = Settings.Serial;
							} break;
						case RegistrationError.AlreadyRegistered:
							{
								AppSettings.Defaults.RegistrationSerial = tempSerial;
							}
							break;
					}

					AppSettings.Defaults.RegistrationName = string.Empty;
					RegistrationError tempOut = LicenseManager.Register(true);
				}
				else if (dsSerialMaintenanceDate != null && (currentSerialMaintenanceDate == null || currentSerialMaintenanceDate.Value < dsSerialMaintenanceDate.Value))
				{
					//use the serial from the data source, we have access to more features,
					AppSettings.Defaults.RegistrationSerial = Settings.Serial;

					// The registration name is cleared only when it equals that specific localized
					// string, so other custom names survive the serial switch.
					if (AppSettings.Defaults.RegistrationName == LocalizedStrings.GetString(7178)) //nfr
					{
						AppSettings.Defaults.RegistrationName = string.Empty;
					}

					RegistrationError tempOut = LicenseManager.Register(true);
				}
				
			}

			return true;
		}

		/// <summary>
		/// A non-template entry in several groups is replaced by one copy per group that
		/// ContainsGroup finds among the non-group entries, with GroupMain set to that group. If
		/// none are found, the entry drops out entirely. For example, an entry in groups A and B
		/// where only A is found yields a single copy with GroupMain A. Null entries are skipped,
		/// and entries with one group or a shared template pass through unchanged.
		/// </summary>
		private static Connection[] ExpandGroupedConnections(IEnumerable<Connection> connections)
		{
			if (connections == null)
				return null;

			Connection[] clone = connections.ToArray();
			List<Connection> sortedConnections = new List<Connection>();

			//we remove to prevent duplicate
			List<Connection> connectionWithoutGroup = new List<Connection>(clone.Where(conn =>
			{
				return conn.ConnectionType != ConnectionType.Group && conn.ConnectionType != ConnectionType.GroupTemplate;
			}));

			foreach (var connection in clone)
			{
				if (connection == null)
					continue;

				if (connection.Groups.Length > 1)
				{
					if (!connection.SharedTemplate)
					{
						ConnectionOptions copyOptions = new ConnectionOptions { ResetGroupName = true };

						foreach (string group in connection.Groups)
						{
							if (!ContainsGroup(group, connectionWithoutGroup))
								continue;

							var groupCopy = connection.CopyWithOptions(copyOptions);
							groupCopy.GroupMain = group;
							
							sortedConnections.Add(groupCopy);
						}
				
						continue;
					}
				}

				sortedConnections.Add(connection);
			}

			// The grouping and flattening keep every entry with JumpNewVpnEachConnection set, only
			// reordered, so the net effect is that every such entry is removed from the result.
			var distributedConnections = sortedConnections
				.Where(c => c.MetaInformation.JumpNewVpnEachConnection)
				.GroupBy(c => c.VPN.ExistingGatewayID)
				.Select(g => g.Select(conn => conn))
				.SelectMany(g => g.ToArray())
				.ToList();

			if (distributedConnections.Count > 0)
			{
				if (AppSettings.Defaults.IsDebug(DebugLevel.Developer))
				{
					distributedConnections.ForEach(c =>
					{

						Debug.WriteLine("[UpdateConnectionUserName] - MergedConnectionID {0} : Name : {1}", c.ID, c.Name);
					});
				}

				distributedConnections.ForEach(c => sortedConnections.Remove(c));
			}

			return sortedConnections.ToArray();
		}

		/// <summary>
		/// A null state does nothing, not even synchronization. True or false raises the matching
		/// notification and then synchronizes the current data source.
		/// </summary>
		private static void ApplyConnectionState(bool? state, Connection connection)
		{
			if (!state.HasValue)
				return;

			if (state.GetValueOrDefault())
			{
				ConnectionNotifier.NotifyActivated(connection);
			}
			else
			{
				ConnectionNotifier.NotifyDeactivated(connection);
			}

			ConnectionSync.Synchronize(CurrentDataSource, LocalConnections, SelectedCount);
		}

		/// <summary>
		/// The timer is disabled before anything else, so each elapse refreshes at most once. It
		/// stays off here, including when no main view exists.
		/// </summary>
		private static void OnRefreshTimerElapsed(object sender, EventArgs e)
		{
			autoRefreshTimer.Enabled = false;

			if (UserNotifier.MainView == null)
				return;

			((ViewRefresher)UserNotifier.MainView).RefreshView(false);
		}
	}
}

/*
 * Classifies a Connection's operating system by upper-casing its OS text and testing it with the
 * ordinal, case-sensitive String.Contains against localized strings. It also exposes a fixed list
 * of platform names. MetaInformation.OS is the main source. When it is empty, the Windows check
 * falls back to DefaultOS, the Mac check accepts SSH connections, and the Linux check reports
 * false. DetectOSType runs the Mac, Linux and Windows checks in that order, so the first match
 * wins.
 */
namespace App.RemoteConnections {
	using global::Daldevel.RemoteDesktopManager;
	using global::Daldevel.RemoteDesktopManager.Business;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	
	
	public static class ConnectionOsDetector {
		
		/// <summary>
		/// Filled once by the static constructor and never changed afterwards.
		/// </summary>
		private static readonly List<string> platforms;
		
		static ConnectionOsDetector() {
			platforms = new List<string>();
			platforms.AddRange(new string[] {
                        LocalizedStrings.GetString(592090),
                        LocalizedStrings.GetString(592103),
                        LocalizedStrings.GetString(592120),
                        LocalizedStrings.GetString(592143),
                        LocalizedStrings.GetString(592162),
                        LocalizedStrings.GetString(592181),
                        LocalizedStrings.GetString(592198),
                        LocalizedStrings.GetString(592217),
                        LocalizedStrings.GetString(592228),
                        LocalizedStrings.GetString(592243),
                        LocalizedStrings.GetString(592254),
                        LocalizedStrings.GetString(592265),
                        LocalizedStrings.GetString(592296),
                        LocalizedStrings.GetString(592323),
                        LocalizedStrings.GetString(592350),
                        LocalizedStrings.GetString(592399),
                        LocalizedStrings.GetString(592442),
                        LocalizedStrings.GetString(592489),
                        LocalizedStrings.GetString(592538),
                        LocalizedStrings.GetString(592583),
                        LocalizedStrings.GetString(592632),
                        LocalizedStrings.GetString(592691),
                        LocalizedStrings.GetString(592734),
                        LocalizedStrings.GetString(592795),
                        LocalizedStrings.GetString(592848),
                        LocalizedStrings.GetString(592901),
                        LocalizedStrings.GetString(592958),
                        LocalizedStrings.GetString(593001),
                        LocalizedStrings.GetString(593016),
                        LocalizedStrings.GetString(593025),
                        LocalizedStrings.GetString(593040),
                        LocalizedStrings.GetString(593049),
                        LocalizedStrings.GetString(593074),
                        LocalizedStrings.GetString(593093),
                        LocalizedStrings.GetString(593112),
                        LocalizedStrings.GetString(593135),
                        LocalizedStrings.GetString(593156),
                        LocalizedStrings.GetString(593177),
                        LocalizedStrings.GetString(593198),
                        LocalizedStrings.GetString(593219),
                        LocalizedStrings.GetString(593248),
                        LocalizedStrings.GetString(593269),
                        LocalizedStrings.GetString(593308),
                        LocalizedStrings.GetString(593347),
                        LocalizedStrings.GetString(593392),
                        LocalizedStrings.GetString(593431),
                        LocalizedStrings.GetString(593476),
                        LocalizedStrings.GetString(593515),
                        LocalizedStrings.GetString(593542)});
		}
		
		public static string[] SupportedPlatforms {
			get {
				// ToArray returns a new array on each call, so callers cannot alter the shared
				// list.
				return platforms.ToArray();
			}
		}
		
		public static bool IsWindowsConnection(Connection connection) {
			if (connection == null) {
				return false;
			}
			// FTP, SFTP and CloudSpaces connections count as Windows whatever their OS text says.
			if (((connection.ConnectionType == ConnectionType.FTP)
                        || (connection.ConnectionType == ConnectionType.SFTP)) 
                        || (connection.ConnectionType == ConnectionType.CloudSpaces)) {
				return true;
			}
			// Only an empty OS value falls back to DefaultOS; a non-empty OS that lacks the
			// Windows string returns false.
			if (String.IsNullOrEmpty(connection.MetaInformation.OS)) {
				if (connection.DefaultOS.ToUpper().Contains(LocalizedStrings.GetString(592064))) {
					return true;
				}
				return false;
			}
			return connection.MetaInformation.OS.ToUpper().Contains(LocalizedStrings.GetString(592064));
		}
		
		public static bool IsMacConnection(Connection connection) {
			if (connection == null) {
				return false;
			}
			// An SSH connection with no OS text is taken as Mac. Once OS text is set, SSH is
			// judged by that text like any other type.
			if (connection.ConnectionType == ConnectionType.SSH && String.IsNullOrEmpty(connection.MetaInformation.OS)) {
				return true;
			}
			if (String.IsNullOrEmpty(connection.MetaInformation.OS)) {
				return false;
			}
			return connection.MetaInformation.OS.ToUpper().Contains(LocalizedStrings.GetString(39955));
		}
		
		public static bool IsLinuxConnection(Connection connection) {
			if (connection == null) {
				return false;
			}
			// Unlike the other checks, Linux has no fallback, so an empty OS value always yields
			// false.
			if (String.IsNullOrEmpty(connection.MetaInformation.OS)) {
				return false;
			}
			return connection.MetaInformation.OS.ToUpper().Contains(LocalizedStrings.GetString(592079));
		}
		
		/// <summary>
		/// Order matters. An FTP connection whose OS text contains the Linux string returns Linux,
		/// because that check runs before the Windows check. An FTP connection with empty OS text
		/// returns Windows. An SSH connection with empty OS text returns Mac.
		/// </summary>
		public static OSType DetectOSType(Connection connection) {
			if (connection == null) {
				return OSType.Unknown;
			}
			if (IsMacConnection(connection)) {
				return OSType.Mac;
			}
			if (IsLinuxConnection(connection)) {
				return OSType.Linux;
			}
			if (IsWindowsConnection(connection)) {
				return OSType.Windows;
			}
			return OSType.Unknown;
		}
	}
}

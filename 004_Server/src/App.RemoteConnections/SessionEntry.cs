using Daldevel.RemoteDesktopManager.Business;

namespace App.RemoteConnections
{
	// An opened entry: the connection it was opened from.
	public class SessionEntry : OpenOptions
	{
		public Connection Connection { get; set; }

		public bool ProcessChecked { get; set; }
	}

	public static class PrivateKeyResolver
	{
		// the private key that a connection's WebDAV settings name, or null when they name none
		public static WebDavConnectionSettings ResolvePrivateKey(Connection connection)
		{
			// The object returned is connection.WebDav itself, not a copy, so writing to it
			// changes the connection's settings.
			var settings = connection.WebDav;
			if (settings == null || settings.PrivateKeyType == PrivateKeyType.None)
			{
				return null;
			}
			return settings;
		}
	}
}

/*
 * Defines the WebDAV settings that a Connection holds in its WebDav property and writes into its
 * XML, along with the key and proxy kinds they use. Every port is 0 until set, and no default port
 * is supplied here.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// None (0) is the value of PrivateKeyType until it is set.
	/// </summary>
	public enum PrivateKeyType
	{
		None,
		File,
		PrivateKey
	}

	/// <summary>
	/// Http is 0, so an unset ProxyType reads as Http.
	/// </summary>
	public enum ProxyTunnelType
	{
		Http,
		Socks4,
		Socks4A,
		Socks5
	}

	// A connection's WebDAV settings: the server, its credentials, and the SSH tunnel or proxy it is reached through.
	[Serializable]
	public class WebDavConnectionSettings
	{
		public string Host { get; set; }

		public int Port { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }

		public bool AlwaysAskForPassword { get; set; }

		public int VerboseLevel { get; set; }

		public bool CommandReplyLogEnabled { get; set; }

		public bool UseSsl { get; set; }

		public bool PassiveMode { get; set; }

		public bool UseWebDavOverSsh { get; set; }

		public string SshHost { get; set; }

		public int SshPort { get; set; }

		public string SshUserName { get; set; }

		public string SshPassword { get; set; }

		/// <summary>
		/// Together with PrivateKeyFileName and PrivateKeyData, this tells where the SSH key comes
		/// from, either a file or inline data.
		/// </summary>
		public PrivateKeyType PrivateKeyType { get; set; }

		public string PrivateKeyFileName { get; set; }

		public string PrivateKeyData { get; set; }

		public string PrivateKeyPassPhrase { get; set; }

		public bool PrivateKeyPromptForPassPhrase { get; set; }

		public string PrivateKeyOverrideUsername { get; set; }

		public bool UseProxy { get; set; }

		public ProxyTunnelType ProxyType { get; set; }

		public string ProxyHost { get; set; }

		public int ProxyPort { get; set; }

		public string ProxyUserName { get; set; }

		public string SafeProxyPassword { get; set; }
	}
}

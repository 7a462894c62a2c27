/*
 * Turns a session entry's WebDAV connection settings into a flat settings object, and then into a
 * configured WebDAV client. The constructor copies values from sessionEntry.Connection.WebDav. It
 * then asks PrivateKeyResolver for a key, which may override the SSH user name and key file; when
 * that key holds inline key data, the data is written to a temporary ".key" file whose path
 * becomes SshKeyFileName. CreateClient reads only the public properties, so any value changed
 * through a setter after construction is what reaches the client. SSH tunnelling takes precedence
 * over the ordinary proxy settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using DaldevelProtocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using MonoMac.Foundation;

namespace App.RemoteConnections
{
	/// <summary>
	/// Holds one snapshot of WebDAV connection settings. Every property is a plain read/write
	/// wrapper over a hidden field with no validation, so null strings and zero ports pass through
	/// unchanged to CreateClient.
	/// </summary>
	public class WebDavSettings
	{
		/// <summary>
		/// DebuggerBrowsable Never hides each backing field from debugger views, so the debugger
		/// lists only the public properties that wrap them.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool commandReplyLogEnabled;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string data;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool doPrompt;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string hostname;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool passiveMode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string password;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int port;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool promptForPassword;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string proxyHost;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string proxyPassword;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int proxyPort;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ProxyTunnelType proxyTunnelType;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string proxyUser;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string sshHostname;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string sshKeyFileName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string sshKeyPassPhrase;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool sshKeyPromptForPassPhrase;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string sshPassword;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int sshPort;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string sshUsername;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private PrivateKeyType type;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useProxy;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useSsl;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useWebDavOverSsh;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string username;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private short verboseLevel;

		/// <summary>
		/// Dereferences sessionEntry and its Connection without a check, so a null entry or
		/// connection throws NullReferenceException.
		/// </summary>
		public WebDavSettings(SessionEntry sessionEntry)
		{
			Hostname = sessionEntry.Connection.WebDav.Host;
			Port = sessionEntry.Connection.WebDav.Port;
			Username = sessionEntry.Connection.WebDav.UserName;
			Password = sessionEntry.Connection.WebDav.Password;
			PromptForPassword = sessionEntry.Connection.WebDav.AlwaysAskForPassword;
			// The source value is cast to short to fit the VerboseLevel property type.
			VerboseLevel = (short)sessionEntry.Connection.WebDav.VerboseLevel;
			CommandReplyLogEnabled = sessionEntry.Connection.WebDav.CommandReplyLogEnabled;
			UseSsl = sessionEntry.Connection.WebDav.UseSsl;
			SshHostname = sessionEntry.Connection.WebDav.SshHost;
			// This user name is provisional: the resolved key below replaces it when the key
			// carries a non-empty override user name.
			SshUsername = sessionEntry.Connection.WebDav.SshUserName;
			SshPassword = sessionEntry.Connection.WebDav.SshPassword;
			SshPort = sessionEntry.Connection.WebDav.SshPort;
            Type = sessionEntry.Connection.WebDav.PrivateKeyType;
			Data = sessionEntry.Connection.WebDav.PrivateKeyData;
			SshKeyPassPhrase = sessionEntry.Connection.WebDav.PrivateKeyPassPhrase;
			DoPrompt = sessionEntry.Connection.WebDav.PrivateKeyPromptForPassPhrase;
			UseWebDavOverSsh = sessionEntry.Connection.WebDav.UseWebDavOverSsh;
			PassiveMode = sessionEntry.Connection.WebDav.PassiveMode;
			// DoPrompt and SshKeyPromptForPassPhrase both come from PrivateKeyPromptForPassPhrase,
			// but CreateClient consults only SshKeyPromptForPassPhrase.
			SshKeyPromptForPassPhrase = sessionEntry.Connection.WebDav.PrivateKeyPromptForPassPhrase;

			// The resolver receives the whole Connection, not only its WebDav part. When it
			// returns null, the SSH user name stays as configured and SshKeyFileName stays null.
			var key = PrivateKeyResolver.ResolvePrivateKey(sessionEntry.Connection);
			if (key != null)
			{
				// Starts from the key's own file name; for inline key data this is replaced by the
				// temporary file path below.
				SshKeyFileName = key.PrivateKeyFileName;

				if (!string.IsNullOrEmpty(key.PrivateKeyOverrideUsername))
				{
					SshUsername = key.PrivateKeyOverrideUsername;
				}

				// Only the PrivateKey type with non-empty data is written to disk; any other key
				// type keeps the file name the resolver supplied.
				if (key.PrivateKeyType == PrivateKeyType.PrivateKey)
				{
					if (!string.IsNullOrEmpty(key.PrivateKeyData))
					{
						// Path.GetTempFileName yields a unique temporary path. Appending ".key"
						// gives the name that the StreamWriter then creates and fills with the key
						// text.
						string tempPathFile = Path.GetTempFileName() + ".key";

						using (var tempFile = new StreamWriter(tempPathFile))
						{
							tempFile.Write(key.PrivateKeyData);
							tempFile.Close();
						}

						// The temporary path replaces SshKeyFileName only once the file exists and
						// its POSIX permissions have been set through NSFileManager. Until then,
						// this branch leaves the resolver's file name in place.
						if (File.Exists(tempPathFile))
						{
							var filePermission = NSFileManager.DefaultManager.GetAttributes(tempPathFile);
							filePermission.PosixPermissions = 384;
							NSFileManager.DefaultManager.SetAttributes(filePermission, tempPathFile);

							SshKeyFileName = tempPathFile;
						}
					}
				}
			}
			
			// Proxy values are copied even when UseWebDavOverSsh is set; in that case CreateClient
			// ignores them.
			UseProxy = sessionEntry.Connection.WebDav.UseProxy;
			ProxyTunnelType = sessionEntry.Connection.WebDav.ProxyType;
			ProxyHost = sessionEntry.Connection.WebDav.ProxyHost;
			ProxyUser = sessionEntry.Connection.WebDav.ProxyUserName;
			// The proxy password comes from SafeProxyPassword on the WebDav settings.
			ProxyPassword = sessionEntry.Connection.WebDav.SafeProxyPassword;
			ProxyPort = sessionEntry.Connection.WebDav.ProxyPort;
		}

		public bool CommandReplyLogEnabled
		{
			get
			{
				return this.commandReplyLogEnabled;
			}
			set
			{
				this.commandReplyLogEnabled = value;
			}
		}

		public string Data
		{
			get
			{
				return this.data;
			}
			set
			{
				this.data = value;
			}
		}

		public bool DoPrompt
		{
			get
			{
				return this.doPrompt;
			}
			set
			{
				this.doPrompt = value;
			}
		}

		public string Hostname
		{
			get
			{
				return this.hostname;
			}
			set
			{
				this.hostname = value;
			}
		}

		public bool PassiveMode
		{
			get
			{
				return this.passiveMode;
			}
			set
			{
				this.passiveMode = value;
			}
		}

		public string Password
		{
			get
			{
				return this.password;
			}
			set
			{
				this.password = value;
			}
		}

		public int Port
		{
			get
			{
				return this.port;
			}
			set
			{
				this.port = value;
			}
		}

		public bool PromptForPassword
		{
			get
			{
				return this.promptForPassword;
			}
			set
			{
				this.promptForPassword = value;
			}
		}

		public string ProxyHost
		{
			get
			{
				return this.proxyHost;
			}
			set
			{
				this.proxyHost = value;
			}
		}

		public string ProxyPassword
		{
			get
			{
				return this.proxyPassword;
			}
			set
			{
				this.proxyPassword = value;
			}
		}

		public int ProxyPort
		{
			get
			{
				return this.proxyPort;
			}
			set
			{
				this.proxyPort = value;
			}
		}

		public ProxyTunnelType ProxyTunnelType
		{
			get
			{
				return this.proxyTunnelType;
			}
			set
			{
				this.proxyTunnelType = value;
			}
		}

		public string ProxyUser
		{
			get
			{
				return this.proxyUser;
			}
			set
			{
				this.proxyUser = value;
			}
		}

		public string SshHostname
		{
			get
			{
				return this.sshHostname;
			}
			set
			{
				this.sshHostname = value;
			}
		}

		/// <summary>
		/// Holds either the resolved key's file name or the temporary ".key" file written by the
		/// constructor. CreateClient passes it as SshKeyPath only when it is non-empty.
		/// </summary>
		public string SshKeyFileName
		{
			get
			{
				return this.sshKeyFileName;
			}
			set
			{
				this.sshKeyFileName = value;
			}
		}

		public string SshKeyPassPhrase
		{
			get
			{
				return this.sshKeyPassPhrase;
			}
			set
			{
				this.sshKeyPassPhrase = value;
			}
		}

		public bool SshKeyPromptForPassPhrase
		{
			get
			{
				return this.sshKeyPromptForPassPhrase;
			}
			set
			{
				this.sshKeyPromptForPassPhrase = value;
			}
		}

		public string SshPassword
		{
			get
			{
				return this.sshPassword;
			}
			set
			{
				this.sshPassword = value;
			}
		}

		public int SshPort
		{
			get
			{
				return this.sshPort;
			}
			set
			{
				this.sshPort = value;
			}
		}

		/// <summary>
		/// May hold the resolved key's override user name instead of the configured SSH user name.
		/// </summary>
		public string SshUsername
		{
			get
			{
				return this.sshUsername;
			}
			set
			{
				this.sshUsername = value;
			}
		}

		/// <summary>
		/// Copied from the WebDav settings' PrivateKeyType, not from the key returned by
		/// PrivateKeyResolver.
		/// </summary>
		public PrivateKeyType Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}

		public bool UseProxy
		{
			get
			{
				return this.useProxy;
			}
			set
			{
				this.useProxy = value;
			}
		}

		public bool UseSsl
		{
			get
			{
				return this.useSsl;
			}
			set
			{
				this.useSsl = value;
			}
		}

		public bool UseWebDavOverSsh
		{
			get
			{
				return this.useWebDavOverSsh;
			}
			set
			{
				this.useWebDavOverSsh = value;
			}
		}

		public string Username
		{
			get
			{
				return this.username;
			}
			set
			{
				this.username = value;
			}
		}

		public short VerboseLevel
		{
			get
			{
				return this.verboseLevel;
			}
			set
			{
				this.verboseLevel = value;
			}
		}

		/// <summary>
		/// Builds a new WebDavClient on each call from the current property values.
		/// </summary>
		public IDaldevelProtocolsClient CreateClient()
		{
			var client = new WebDavClient();

			client.TransferBufferSize = 20000;

            client.UseSsl = UseSsl;
			client.Host = Hostname;
			client.Port = Port;
			client.User = Username;
			// When PromptForPassword is true, no password is assigned, so the client keeps
			// whatever Password it had when it was created.
			if (!PromptForPassword)
				client.Password = Password.ToSecureString();
			// SSH tunnelling wins over UseProxy. When both are true, the SSH host, user, password
			// and port go into the client's proxy fields with ProxyType.Ssh, and the ordinary
			// proxy settings are never applied.
			if (UseWebDavOverSsh)
			{
				client.ProxyHost = SshHostname;
				client.ProxyUser = SshUsername;
				client.ProxyPassword = SshPassword.ToSecureString();
				client.ProxyPort = SshPort;
				client.ProxyType = ProxyType.Ssh;

				// The key path and passphrase are applied only when a key file name is known. The
				// passphrase is left unset when the user is to be prompted for it.
				if (!string.IsNullOrEmpty(SshKeyFileName))
				{
					client.SshKeyPath = SshKeyFileName;
					if (!SshKeyPromptForPassPhrase)
						client.SshKeyPassword = SshKeyPassPhrase.ToSecureString();
				}
			}
			else if (UseProxy)
			{
				client.ProxyHost = ProxyHost;
				client.ProxyUser = ProxyUser;
				client.ProxyPassword = ProxyPassword.ToSecureString();
				client.ProxyPort = ProxyPort;
				// Any ProxyTunnelType other than the three SOCKS values maps to ProxyType.Http
				// through the default branch. For example, Socks4A maps to ProxyType.Socks4A,
				// while any unlisted value becomes Http.
				switch (ProxyTunnelType)
				{
					default:
						client.ProxyType = ProxyType.Http;
						break;
					case ProxyTunnelType.Socks4:
						client.ProxyType = ProxyType.Socks4;
						break;
					case ProxyTunnelType.Socks4A:
						client.ProxyType = ProxyType.Socks4A;
						break;
					case ProxyTunnelType.Socks5:
						client.ProxyType = ProxyType.Socks5;
						break;
				}
			}

			return client;
		}
	}
}

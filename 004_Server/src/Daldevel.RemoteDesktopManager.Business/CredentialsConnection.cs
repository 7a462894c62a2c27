namespace Daldevel.RemoteDesktopManager.Business {
	
	
	// The credential settings of an entry whose credentials come from an AuthAnvil password server.
	public class CredentialsConnection {
		
		public bool UseMyAccountSettings { get; set; }
		
		/// <summary>
		/// When set, CredentialPrompt asks for the password on every logon and passes the stored
		/// password along with the prompt.
		/// </summary>
		public bool PromptForPassword { get; set; }
		
		public string AuthAnvilPasswordServerWebUrl { get; set; }
		
		public string AuthAnvilPasswordServerCertificatePathMac { get; set; }
		
		/// <summary>
		/// Shown in that password prompt next to the user name.
		/// </summary>
		public int AuthAnvilPasswordServerOrganizationID { get; set; }
		
		public string AuthAnvilPasswordServerUsername { get; set; }
		
		public string AuthAnvilPasswordServerPassword { get; set; }
		
		public AuthAnvilPasswordServerListMode AuthAnvilPasswordServerListMode { get; set; }
		
		public string AuthAnvilPasswordServerPrivateVaultKey { get; set; }
		
		public string AuthAnvilPasswordServerPasswordGuid { get; set; }
	}
	
	// The user's own AuthAnvil password server account, used by the entries set to UseMyAccountSettings.
	public class AccountSettings {
		
		public int AuthAnvilPasswordServerOrganizationID { get; set; }
		
		public string AuthAnvilPasswordServerUsername { get; set; }
		
		public string AuthAnvilPasswordServerPassword { get; set; }
		
		public AuthAnvilPasswordServerListMode AuthAnvilPasswordServerListMode { get; set; }
		
		public string AuthAnvilPasswordServerPrivateVaultKey { get; set; }
	}
	
	public enum AuthAnvilPasswordServerListMode {
		Simple,
		OnlyPublic,
		OnlyPrivate
	}
	
	// What the user chose when asked which credential of the password server an entry uses.
	public class ConnectionState {
		
		/// <summary>
		/// The parameter object is never null after construction, so callers can set Result and
		/// Value without a check.
		/// </summary>
		public ConnectionState() {
			this.CredentialDynamicParameter = new CredentialDynamicParameter();
		}
		
		public bool IsConnected { get; set; }
		
		public CredentialDynamicParameter CredentialDynamicParameter { get; set; }
	}
	
	public class CredentialDynamicParameter {
		
		public bool Result { get; set; }
		
		public string Value { get; set; }
	}
}

namespace Daldevel.RemoteDesktopManager.Singletons {
	using global::App.RemoteConnections;
	using global::Daldevel.RemoteDesktopManager.Business;
	
	
	// The logon to an entry's AuthAnvil password server: its stored settings, the password asked of the user when the entry says so.
	public static class CredentialPrompt {
		
		private const string PasswordMessage = "AuthAnvil password of {0} (organization {1})";
		
		public static AuthAnvilCredentials PromptForCredentials(CredentialsConnection connection) {
			// The stored password is used as it is, unless the entry asks to be prompted.
			string password = connection.AuthAnvilPasswordServerPassword;
			if (connection.PromptForPassword) {
				password = AppContext.UserNotifier.PromptForPassword(string.Format(PasswordMessage, connection.AuthAnvilPasswordServerUsername, connection.AuthAnvilPasswordServerOrganizationID), password);
				// A null answer ends the logon with null, which callers must check. An empty
				// answer is still used as the password.
				if (password == null) {
					return null;
				}
			}
			return new AuthAnvilCredentials {
				OrganizationID = connection.AuthAnvilPasswordServerOrganizationID,
				UserName = connection.AuthAnvilPasswordServerUsername,
				Password = password,
				ListMode = connection.AuthAnvilPasswordServerListMode,
				PrivateVaultKey = connection.AuthAnvilPasswordServerPrivateVaultKey
			};
		}
	}
}

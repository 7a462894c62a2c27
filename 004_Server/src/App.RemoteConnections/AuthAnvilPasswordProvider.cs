/*
 * Connects a CredentialsConnection to a remote password service through a WCF client that
 * authenticates with a client certificate, then looks up stored credentials by password GUID. The
 * constructor does all the setup: it optionally copies the account settings, builds the client and
 * loads the certificate. It then prompts for credentials, retries logon while prompting is
 * allowed, and writes the accepted credentials back to the connection. Every lookup checks
 * IsLoggedOn first, so if any constructor step fails the object still works but returns empty
 * strings, null or false. The session token is the shared state: Logon sets it, Logout clears it,
 * and Close or Dispose end the session.
 */
namespace App.RemoteConnections {
	using global::Daldevel.RemoteDesktopManager;
	using global::Daldevel.RemoteDesktopManager.AuthAnvilPasswordService;
	using global::Daldevel.RemoteDesktopManager.Business;
	using global::Daldevel.RemoteDesktopManager.Singletons;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Security.Cryptography.X509Certificates;
	using System.ServiceModel;
	using System.Text;
	
	
	public class AuthAnvilPasswordProvider : IDisposable {
		
		/// <summary>
		/// Settings are read from this caller-owned object, and the constructor writes the accepted
		/// credentials back into it, so the caller sees those changes.
		/// </summary>
		private readonly CredentialsConnection connection;
		
		private readonly AAPSServiceClient client;
		
		private readonly X509Certificate2 certificate;
		
		/// <summary>
		/// Passed by ref to every service call; FindCredential treats a non-empty value after a
		/// call as a failed lookup.
		/// </summary>
		private string errorMessage;
		
		private bool resultFlag;
		
		/// <summary>
		/// A non-empty token is what IsLoggedOn reports as a live session.
		/// </summary>
		private string sessionToken;
		
		public AuthAnvilPasswordProvider(CredentialsConnection credentialsConnection) {
			this.connection = credentialsConnection;
			// The account-wide values overwrite the per-connection ones before the prompt and the
			// logon run.
			if (this.connection.UseMyAccountSettings) {
				this.connection.AuthAnvilPasswordServerOrganizationID = GatewayConfig.AccountSettings.AuthAnvilPasswordServerOrganizationID;
				this.connection.AuthAnvilPasswordServerPassword = GatewayConfig.AccountSettings.AuthAnvilPasswordServerPassword;
				this.connection.AuthAnvilPasswordServerUsername = GatewayConfig.AccountSettings.AuthAnvilPasswordServerUsername;
				this.connection.AuthAnvilPasswordServerListMode = GatewayConfig.AccountSettings.AuthAnvilPasswordServerListMode;
				this.connection.AuthAnvilPasswordServerPrivateVaultKey = GatewayConfig.AccountSettings.AuthAnvilPasswordServerPrivateVaultKey;
			}
			try {
				this.client = new AAPSServiceClient(LocalizedStrings.GetString(592015), credentialsConnection.AuthAnvilPasswordServerWebUrl);
			}
			catch (Exception ex) {
				// The client stays null here, so IsLoggedOn is false and every lookup returns its
				// empty result.
				ConnectionNotifier.LogError(ex, true);
				return;
			}
			if (this.client.ClientCredentials == null) {
				return;
			}
			// With no certificate the constructor stops before logon, and the session token stays
			// null.
			this.certificate = this.LoadCertificate();
			if (this.certificate == null) {
				return;
			}
			if (this.client.ClientCredentials == null) {
				return;
			}
			this.client.ClientCredentials.ClientCertificate.Certificate = this.certificate;
			AuthAnvilCredentials credentials = null;
			try {
				credentials = CredentialPrompt.PromptForCredentials(credentialsConnection);
			}
			catch (Exception ex) {
				ConnectionNotifier.LogError(ex, true);
				AppContext.UserNotifier.ShowError(ex.Message, false);
			}
			if (credentials == null) {
				return;
			}
			this.sessionToken = null;
			// Each failed Logon either ends construction with a warning, when PromptForPassword is
			// false, or prompts again. A cancelled prompt, which returns null, also ends it.
			while (!this.Logon(credentials.OrganizationID, credentials.UserName, credentials.Password)) {
				if (!credentialsConnection.PromptForPassword) {
					AppContext.UserNotifier.ShowWarning(ConnectionErrorMessages.UnableToAuthenticateToTheService);
					return;
				}
				credentials = CredentialPrompt.PromptForCredentials(credentialsConnection);
				if (credentials == null) {
					return;
				}
			}
			// The user name is normalized only after a successful logon, so the logon itself used
			// the name as entered.
			credentials.UserName = UserNameNormalizer.Normalize(credentials.UserName);
			this.connection.AuthAnvilPasswordServerOrganizationID = credentials.OrganizationID;
			this.connection.AuthAnvilPasswordServerPassword = credentials.Password;
			this.connection.AuthAnvilPasswordServerUsername = credentials.UserName;
			this.connection.AuthAnvilPasswordServerListMode = credentials.ListMode;
			this.connection.AuthAnvilPasswordServerPrivateVaultKey = credentials.PrivateVaultKey;
		}
		
		/// <summary>
		/// True only when the client exists, its ClientCredentials is set and the token is
		/// non-empty.
		/// </summary>
		public bool IsLoggedOn {
			get {
				bool isLoggedOn;
				if (this.client != null) {
					if (this.client.ClientCredentials != null) {
						isLoggedOn = !String.IsNullOrEmpty(this.sessionToken);
					}
					else {
						isLoggedOn = false;
					}
				}
				else {
					isLoggedOn = false;
				}
				return isLoggedOn;
			}
		}
		
		public void Close() {
			this.Logout();
			this.Dispose(true);
		}
		
		public void Dispose() {
			this.Logout();
			this.Dispose(true);
		}
		
		public string GetDomain(Guid passwordId, string vaultKey) {
			if (!this.IsLoggedOn) {
				return String.Empty;
			}
			StoredCredential credential = this.FindCredential(passwordId, vaultKey);
			if (credential == null) {
				return String.Empty;
			}
			return credential.Domain;
		}
		
		public PasswordListItem[] GetPasswordList() {
			List<PasswordListItem> items = new List<PasswordListItem>();
			if (!this.IsLoggedOn) {
				return items.ToArray();
			}
			// List-mode filter: Simple keeps every record, OnlyPublic drops records with
			// privatePass, and OnlyPrivate keeps only those. For example, three records with one
			// private yield two items under OnlyPublic and one under OnlyPrivate.
			ThirdPartyPasswordRecord[] records = this.client.GetPasswordListGuid(ref this.errorMessage, ref this.resultFlag, this.sessionToken, this.certificate.Thumbprint);
			foreach (ThirdPartyPasswordRecord record in records) {
				switch (this.connection.AuthAnvilPasswordServerListMode) {
					case AuthAnvilPasswordServerListMode.Simple:
						break;
					case AuthAnvilPasswordServerListMode.OnlyPublic:
						if (record.privatePass) {
							continue;
						}
						break;
					case AuthAnvilPasswordServerListMode.OnlyPrivate:
						if (!record.privatePass) {
							continue;
						}
						break;
				}
				PasswordListItem item = new PasswordListItem(record.vaultName, record.passwordName, record.privatePass, record.passwordGuid);
				items.Add(item);
			}
			return items.ToArray();
		}
		
		public string GetPassword(Guid passwordId, string vaultKey) {
			if (!this.IsLoggedOn) {
				return String.Empty;
			}
			StoredCredential credential = this.FindCredential(passwordId, vaultKey);
			if (credential == null) {
				return String.Empty;
			}
			return credential.Password;
		}
		
		public string GetPasswordName(Guid passwordId, string vaultKey) {
			if (!this.IsLoggedOn) {
				return String.Empty;
			}
			StoredCredential credential = this.FindCredential(passwordId, vaultKey);
			if (credential == null) {
				return String.Empty;
			}
			return credential.PasswordName;
		}
		
		/// <summary>
		/// Each getter above calls this, so each one makes its own service round trip. With a vault
		/// key, the private lookup runs first. If it yields no record or an empty username, the
		/// public GetPasswordGuid lookup follows. With an empty vault key, only the public lookup
		/// runs. Any error message is shown, logged and turned into null.
		/// </summary>
		public StoredCredential FindCredential(Guid passwordId, string vaultKey) {
			if (!this.IsLoggedOn) {
				return null;
			}
			ThirdPartyAccessRecord record = null;
			if (!String.IsNullOrEmpty(vaultKey)) {
				record = this.client.GetPrivatePasswordGuid(ref this.errorMessage, ref this.resultFlag, this.sessionToken, this.certificate.Thumbprint, passwordId, vaultKey);
				if (!String.IsNullOrEmpty(this.errorMessage)) {
					AppContext.UserNotifier.ShowError(this.errorMessage, false);
					ConnectionNotifier.LogError(this.errorMessage);
					return null;
				}
			}
			if ((record == null) || String.IsNullOrEmpty(record.username)) {
				record = this.client.GetPasswordGuid(ref this.errorMessage, ref this.resultFlag, this.sessionToken, this.certificate.Thumbprint, passwordId);
				if (!String.IsNullOrEmpty(this.errorMessage)) {
					AppContext.UserNotifier.ShowError(this.errorMessage, false);
					ConnectionNotifier.LogError(this.errorMessage);
					return null;
				}
			}
			return new StoredCredential(record.domainName, record.password, record.username, record.passwordGuid, record.passwordName);
		}
		
		public string GetUserName(Guid passwordId, string vaultKey) {
			if (!this.IsLoggedOn) {
				return String.Empty;
			}
			StoredCredential credential = this.FindCredential(passwordId, vaultKey);
			if (credential == null) {
				return String.Empty;
			}
			return credential.UserName;
		}
		
		public bool HasCredential(Guid passwordId, string vaultKey) {
			if (!this.IsLoggedOn) {
				return false;
			}
			StoredCredential credential = this.FindCredential(passwordId, vaultKey);
			return (credential != null);
		}
		
		/// <summary>
		/// After Logout has cleared the token, this finds no session and makes no second Logout
		/// call.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (this.IsLoggedOn) {
				this.client.Logout(ref this.errorMessage, ref this.resultFlag, this.sessionToken);
			}
		}
		
		/// <summary>
		/// An empty path returns null without a message. A missing file shows
		/// CertificateFileDoesntExist. A load exception is logged and shows InvalidCertificate.
		/// </summary>
		private X509Certificate2 LoadCertificate() {
			try {
				if (!String.IsNullOrEmpty(this.connection.AuthAnvilPasswordServerCertificatePathMac)) {
					if (!File.Exists(this.connection.AuthAnvilPasswordServerCertificatePathMac)) {
						AppContext.UserNotifier.ShowError(ConnectionErrorMessages.CertificateFileDoesntExist, false);
						return null;
					}
				}
				if (!String.IsNullOrEmpty(this.connection.AuthAnvilPasswordServerCertificatePathMac)) {
					return new X509Certificate2(this.connection.AuthAnvilPasswordServerCertificatePathMac);
				}
				return null;
			}
			catch (Exception ex) {
				ConnectionNotifier.LogError(ex, true);
				AppContext.UserNotifier.ShowError(ConnectionErrorMessages.InvalidCertificate, false);
			}
			return null;
		}
		
		/// <summary>
		/// This returns true without a service call once a token exists. The constructor's retry
		/// loop relies on that.
		/// </summary>
		private bool Logon(int organizationId, string userName, string password) {
			if (this.IsLoggedOn) {
				return true;
			}
			try {
				this.sessionToken = this.client.Logon2(ref this.errorMessage, userName, organizationId, password);
			}
			catch (Exception ex) {
				ConnectionNotifier.LogError(ex, true);
				AppContext.UserNotifier.ShowError(ConnectionErrorMessages.UnableToConnectToTheSpecifiedURL, false);
				// Transport or service exceptions map to the URL error message, while an empty
				// token returns false silently.
				return false;
			}
			if (String.IsNullOrEmpty(this.sessionToken)) {
				return false;
			}
			return true;
		}
		
		private void Logout() {
			if (this.IsLoggedOn) {
				this.client.Logout(ref this.errorMessage, ref this.resultFlag, this.sessionToken);
				// Clearing the token makes IsLoggedOn false, so later lookups return empty
				// results.
				this.sessionToken = null;
			}
		}
	}
}

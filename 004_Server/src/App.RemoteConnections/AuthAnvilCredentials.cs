/*
 * Plain data types for logging on to a password server and for the list entries and credentials it
 * returns, plus a helper that tidies user names. The logon type has settable properties. List
 * entries and read credentials are set once through their constructors and are read-only
 * afterwards. Apart from normalising a user name, nothing here does more than hold values.
 */
namespace App.RemoteConnections {
	using global::Daldevel.RemoteDesktopManager.Business;
	using System;
	
	
	// The logon to an AuthAnvil password server: organisation, user, password, and how the password list is shown.
	public class AuthAnvilCredentials {
		
		public int OrganizationID { get; set; }
		
		public string UserName { get; set; }
		
		public string Password { get; set; }
		
		public AuthAnvilPasswordServerListMode ListMode { get; set; }
		
		public string PrivateVaultKey { get; set; }
	}
	
	// An entry of the password server's list.
	public class PasswordListItem {
		
		public PasswordListItem(string vaultName, string passwordName, bool isPrivate, Guid passwordId) {
			this.VaultName = vaultName;
			this.PasswordName = passwordName;
			this.IsPrivate = isPrivate;
			this.PasswordId = passwordId;
		}
		
		public string VaultName { get; private set; }
		
		public string PasswordName { get; private set; }
		
		public bool IsPrivate { get; private set; }
		
		public Guid PasswordId { get; private set; }
	}
	
	// A credential read from the password server.
	public class StoredCredential {
		
		public StoredCredential(string domain, string password, string userName, Guid passwordId, string passwordName) {
			this.Domain = domain;
			this.Password = password;
			this.UserName = userName;
			this.PasswordId = passwordId;
			this.PasswordName = passwordName;
		}
		
		public string Domain { get; private set; }
		
		public string Password { get; private set; }
		
		public string UserName { get; private set; }
		
		public Guid PasswordId { get; private set; }
		
		public string PasswordName { get; private set; }
	}
	
	public static class UserNameNormalizer {
		
		/// <summary>
		/// Null becomes an empty string and surrounding whitespace is dropped, so " admin " yields
		/// "admin"; inner spaces and letter case stay as they are.
		/// </summary>
		public static string Normalize(string userName) {
			return (userName == null) ? String.Empty : userName.Trim();
		}
	}
}

namespace App.RemoteConnections
{
	// A password kept by a credential store.
	public interface PasswordEntry
	{
		string Name { get; }
	}

	// The Windows credential manager's kinds, which the credential stores take as they are.
	public static class CredentialNativeTypes
	{
		/// <summary>
		/// Members start at 1 and no member has the value 0, so default(CRED_PERSIST) and
		/// default(CRED_TYPE) are no named value.
		/// </summary>
		public enum CRED_PERSIST
		{
			SESSION=1,
			LOCAL_MACHINE=2,
			ENTERPRISE=3
		}

		public enum CRED_TYPE
		{
			GENERIC=1,
			DOMAIN_PASSWORD=2,
			DOMAIN_CERTIFICATE=3,
			DOMAIN_VISIBLE_PASSWORD=4
		}
	}

	public static class ApplicationInfo
	{
		public static class ApplicationIds
		{
			// the application label of the keychain records this app writes
			public const string ApplicationLabel="RemoteConnections";
		}
	}
}

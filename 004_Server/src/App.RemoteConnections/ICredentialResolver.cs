/*
 * Declares seven member-less interfaces and IResolvedCredential, which carries a user name,
 * password and domain with a boolean Result.
 */
namespace App.RemoteConnections {
	
	public interface ICredentialResolver {
	}
	
	public interface IConnectionProvider {
	}
	
	public interface IRuleSet {
	}
	
	public interface ITwoFactorHandler {
	}
	
	public interface IInfoSource {
	}
	
	public interface ILockStatus {
	}
	
	public interface ICredentialStore {
	}
	
	public interface IResolvedCredential {
		string Domain { get; set; }
		string Password { get; set; }
		bool Result { get; set; }
		string UserName { get; set; }
	}
}

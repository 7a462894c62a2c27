/*
 * Declares the contracts the web proxy works through: IAccountWebClient for account calls,
 * IDataSourceWebClient for data source calls, and IWebDataSource for the login state of the data
 * source being served. Each client call returns an entity wrapping its result: InfoDataEntity for
 * one value, InfoMultipleDataEntity for many, SaveInfoEntity for adds and changes, and
 * DeleteInfoEntity for deletes. The partial DataSourceWebProxy holds one client of each kind, the
 * data source view and two flags as its shared state. ResultDelegate<T> lets a call that takes
 * nothing and returns a T be passed around as a value.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App.RemoteConnections
{
	public delegate T ResultDelegate<T>();

	// The account part of the data source web service.
	public interface IAccountWebClient
	{
		InfoDataEntity<bool> GenerateSendAlternateEmailValidationCode();

		InfoDataEntity<AccountInfoEntity> GetAccountInfo();

		InfoDataEntity<DuoSettingsEntity> GetDuoSettings();

		InfoDataEntity<bool> GetForcePublicIPValidation();
	}

	// The data source part of the data source web service.
	public interface IDataSourceWebClient
	{
		SaveInfoEntity AddLogEntry(LogEntryEntity logEntry);

		/// <summary>
		/// AddUser and AddUserInfo take the password as a separate argument, not inside the entity.
		/// </summary>
		SaveInfoEntity AddUser(UserEntity user, string password);

		SaveInfoEntity AddUserInfo(UserInfoEntity userInfo, string password);

		/// <summary>
		/// BackupNow and KeepAlive return nothing, so they give the caller no result entity to
		/// check.
		/// </summary>
		void BackupNow();

		SaveInfoEntity ChangePassword(string oldPassword, string newPassword);

		SaveInfoEntity ChangeSecurityProvider(ConnectionInfoEntity[] connections, DataSourceSettingsEntity settings);

		DeleteInfoEntity DeleteAttachment(AttachmentItemEntity attachment);

		DeleteInfoEntity DeleteConnection(string connectionId);

		DeleteInfoEntity DeleteDataSourceSettingHistory(int historyId);

		InfoDataEntity<string[]> GenerateAlternateBackupCodes();

		InfoDataEntity<BackupJobEntity> GetBackupJob();

		InfoDataEntity<string> GetConnectionCacheID();

		InfoDataEntity<string> GetConnectionOverridesHash();

		InfoDataEntity<DataSourceInfoEntity> GetDataSourceInfo();

		InfoMultipleDataEntity<DataSourceSettingHistoryEntity> GetDataSourceSettingHistories();

		InfoMultipleDataEntity<GroupInfoEntity> GetGroupInfos();

		InfoMultipleDataEntity<string> GetGroupNames();

		InfoMultipleDataEntity<ConnectionHistoryEntity> GetHistoryDeleted();

		InfoMultipleDataEntity<string> GetLoggedUserNames();

		InfoMultipleDataEntity<string> GetLogProfilers();

		InfoMultipleDataEntity<string> GetMachineNames();

		InfoMultipleDataEntity<ConnectionLogEntity> GetOpenedCOnnections();

		InfoDataEntity<string> GetPersonnalConnectionCacheID();

		InfoDataEntity<string> GetPersonnalConnections();

		InfoMultipleDataEntity<RepositoryEntity> GetRepositories();

		InfoMultipleDataEntity<RoleInfoEntity> GetRoleInfos();

		InfoMultipleDataEntity<RoleEntity> GetRoles();

		InfoMultipleDataEntity<byte[]> GetServerVersions();

		InfoMultipleDataEntity<RemoteCommandDefinition> GetRemoteCommandDefinitions();

		InfoMultipleDataEntity<TwoFactorAuthenticationType> GetTwoFactorAvailable();

		InfoMultipleDataEntity<TwoFactorAuthenticationType> GetTwoFactorSupportedType();

		InfoMultipleDataEntity<UserInfoEntity> GetUserInfos();

		InfoMultipleDataEntity<string> GetUserNames();

		InfoMultipleDataEntity<UserEntity> GetUsers();

		InfoMultipleDataEntity<string> GetUsersLocked();

		void KeepAlive();

		InfoMultipleDataEntity<ServerUserType> SupportedServerUserTypes();
	}

	// The data source that the proxy works for, as the proxy sees it.
	public interface IWebDataSource
	{
		bool IsLogged { get; set; }

		void Logoff(bool silent);
	}

	public sealed partial class DataSourceWebProxy
	{
		private IAccountWebClient accountClient;

		/// <summary>
		/// Internal rather than private, so code anywhere in this assembly can reach the data
		/// source client, unlike accountClient.
		/// </summary>
		internal IDataSourceWebClient dataSourceClient;

		private bool retryAfterRelog;

		private bool IsCancelled { get; set; }

		private IWebDataSource DataSource { get; set; }
	}
}

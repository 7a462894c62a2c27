/*
 * Declares the result envelopes of the data source web service and the entity types it exchanges,
 * along with the app-side abstract types that convert into them. BaseResultEntity carries a
 * SaveResult and an error message. InfoDataEntity adds one item of type T, and
 * InfoMultipleDataEntity adds an array of them. Each RDMO abstract class declares one conversion
 * method to its matching entity, so callers depend only on that method.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	// What the data source web service answers: a result, an error message, and the data asked for.
	public class BaseResultEntity
	{
		public SaveResult Result { get; set; }

		public string ErrorMessage { get; set; }
	}

	public class InfoDataEntity<T> : BaseResultEntity
	{
		public T Data { get; set; }
	}

	public class InfoMultipleDataEntity<T> : BaseResultEntity
	{
		/// <summary>
		/// Used for requests that return several items at once. It may be null when nothing was
		/// set.
		/// </summary>
		public T[] Data { get; set; }
	}

	public class SaveInfoEntity : BaseResultEntity
	{
	}

	public class DeleteInfoEntity : BaseResultEntity
	{
	}

	public class AccountInfoEntity
	{
	}

	public class BackupJobEntity
	{
	}

	public class ConnectionHistoryEntity
	{
	}

	public class ConnectionInfoEntity
	{
	}

	public class ConnectionLogEntity
	{
	}

	public class DataSourceInfoEntity
	{
	}

	public class DataSourceSettingHistoryEntity
	{
	}

	public class DataSourceSettingsEntity
	{
	}

	public class DuoSettingsEntity
	{
	}

	public class GroupInfoEntity
	{
	}

	public class LogEntryEntity
	{
	}

	public class RepositoryEntity
	{
	}

	public class RoleEntity
	{
	}

	public class RoleInfoEntity
	{
	}

	public class UserEntity
	{
	}

	public class UserInfoEntity
	{
	}

	/// <summary>
	/// This entity is itself an RDMOAttachmentItem, and its conversion returns the same entity
	/// type.
	/// </summary>
	public abstract class AttachmentItemEntity : RDMOAttachmentItem
	{
		public abstract AttachmentItemEntity ToAttachmentItem();
	}
}

namespace Daldevel.RemoteDesktopManager.Business
{
	using Daldevel.RemoteDesktopManager.Business.Entities;

	// The app's items as the web service's entities give them.
	public abstract class RDMOAttachmentItem
	{
	}

	public abstract class RDMOLogEntry
	{
		public abstract LogEntryEntity ToLogEntryEntity();
	}

	public abstract class RDMOUserInfo
	{
		public abstract UserInfoEntity ToUserInfoEntity();
	}

	public abstract class RDMODataSourceSettings
	{
		public abstract DataSourceSettingsEntity ToDataSourceSettingsEntity();
	}

	public class RemoteCommandDefinition
	{
	}
}

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Error is the first member and so has the value 0, which means an unset Result reads as
	/// Error.
	/// </summary>
	public enum SaveResult
	{
		Error,
		UserNotLogged
	}

	public enum TwoFactorAuthenticationType
	{
	}

	public enum ServerUserType
	{
	}
}

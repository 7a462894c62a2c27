/*
 * Runs calls to the remote data source and account clients through one error-handling path that
 * can retry once after a log-off. TryToCatchErrors invokes a parameterless delegate and checks for
 * cancellation. It handles not-logged-in results, the "SQLServerError" marker and exceptions,
 * retrying through RelogAndRetry. The typed wrappers turn a null outcome into a default value, an
 * empty array or SaveResult.Error, and log it. The Call methods and the nested closure classes
 * supply those delegates: each closure stores its arguments and the owning proxy, so a client call
 * with parameters fits the parameterless delegate shape.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using System.Windows.Forms;
using System.Net;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlClient;

namespace App.RemoteConnections
{
	public sealed partial class DataSourceWebProxy : DataSourceProxyBase
	{
		private T TryToCatchErrors<T>(ResultDelegate<T> func) where T : BaseResultEntity
		{
			// A cancelled proxy never invokes func; the null it returns sends typed callers down
			// their failure path.
			if (IsCancelled)
			{
				return null;
			}
			// The label names the profiler scope here and in RelogAndRetry. The delegate's method
			// name is appended only when the logger asks for it.
			string error = "Error getting remote value";
			if(MessageLogger.LogWhenErrorIsCatched)
			{
				error += string.Format("(Invoke : {0})", ReflectionUtils.ExtractDelegateMethodName(func));	
			}

			using (MessageLogger.Start(error, true, ProfilerLevel.Minimal))
			{
				try
				{
					T result = func();
					// A null result comes back unchanged with no retry. CallBackupNow and
					// CallKeepAlive always return null, so both end here.
					if(result == null)
					{
						return null;
					}

					// With retry enabled, a UserNotLogged result marks the data source as logged
					// out and repeats the call once through RelogAndRetry.
					if (retryAfterRelog)
					{
						if (result.Result == SaveResult.UserNotLogged)
						{
                            DataSource.IsLogged = false;
							return RelogAndRetry(func, error);
						}
					}

					// Without retry, the "SQLServerError" marker notifies the user and throws
					// CriticalException, which the rethrowing catch below lets escape. With retry,
					// the call is repeated after a log-off.
					if(result.ErrorMessage == "SQLServerError")
					{
						if (!retryAfterRelog)
						{
                            AppContext.UserNotifier.GetValue(ConnectionErrorMessages.DaldevelServerWebApiRequirement, false);
							throw new CriticalException();
						}
						else
						{
							return RelogAndRetry(func, error);
						}
					}
					return result;
				}
				catch (AbortException)
				{
					throw;
				}
				catch (CriticalException)
				{
					throw;
				}
				catch (WebException e)
				{
                    ConnectionNotifier.LogError(e, true);
				}
				catch (Exception e)
				{
					// Other exceptions are logged only while not cancelled. An exception raised
					// inside the retries above also lands here, so func can run a third time
					// through the retry below.
					if (!IsCancelled)
					{
                        ConnectionNotifier.LogError(e, true);
					}
					System.Threading.Thread.Sleep(300);
				}

				// Cancellation during a failure skips the retry.
				if(IsCancelled)
				{
		             return null;
				}

				try
				{
					return RelogAndRetry(func, error);	
				}
				catch (AbortException)
				{
					throw;
				}
				catch (CriticalException)
				{
					throw;
				}
				catch(Exception e)
				{
                    AppContext.ExceptionLogger.ProcessException(e);
					return null;
				}
			}
		}

        /// <summary>
        /// On failure this returns default(T): null for reference types, false for bool. For
        /// example, a failed CallGetForcePublicIPValidation yields false.
        /// </summary>
        private T TryToCatchErrorsAndGetData<T>(ResultDelegate<InfoDataEntity<T>> func)
        {
            var result = this.TryToCatchErrors(func);
            if (result == null)
            {
                this.AnalyseCatchErrorResult(func);

                return default(T);
            }

            return result.Data;
        }

        /// <summary>
        /// On failure this returns an empty array rather than null, so callers can enumerate the
        /// result without a null check.
        /// </summary>
        private T[] TryToCatchErrorsAndGetData<T>(ResultDelegate<InfoMultipleDataEntity<T>> func)
        {
            var result = this.TryToCatchErrors(func);
            if (result == null)
            {
                this.AnalyseCatchErrorResult(func);
                return new T[0];
            }

            return result.Data;
        }

        /// <summary>
        /// Any null outcome, including cancellation or a delegate that returns null, maps to
        /// SaveResult.Error.
        /// </summary>
        private SaveResult TryToCatchErrorsAndGetResult<T>(ResultDelegate<T> func) where T : BaseResultEntity
        {
            var result = this.TryToCatchErrors(func);
            if (result == null)
            {
                this.AnalyseCatchErrorResult(func);
                return SaveResult.Error;
            }

            return result.Result;
        }

        /// <summary>
        /// Rebuilds the same label as TryToCatchErrors and writes it to the connection log,
        /// recording that a wrapper fell back to its default.
        /// </summary>
        private void AnalyseCatchErrorResult<T>(ResultDelegate<T> func) where T : BaseResultEntity
        {
            string error = "Error getting remote value";
            
            if (MessageLogger.LogWhenErrorIsCatched)
            {
                error += string.Format("(Invoke : {0})", ReflectionUtils.ExtractDelegateMethodName(func));	
            }

            ConnectionNotifier.LogError(string.Format("Analyse catch error result {0}", error));
        }

        private T RelogAndRetry<T> (ResultDelegate<T> func, string error)  where T : BaseResultEntity
		{
			// Pauses, runs Application.DoEvents to process pending Windows Forms messages on the
			// calling thread, then calls DataSource.Logoff(false) before the single repeat call.
			Thread.Sleep(300);
			Application.DoEvents();
			DataSource.Logoff(false);

			using (MessageLogger.Start(error + " On second try after relog", true, ProfilerLevel.Minimal))
			{
				T result = func();
				
				if(result == null)
				{
					return null;
				}

				// A second UserNotLogged becomes CriticalException, which stops any further retry
				// loop.
				if (result.Result == SaveResult.UserNotLogged)
				{
					throw new CriticalException();
				}

				return result;
			}
		}

		/// <summary>
		/// The client call's result is discarded and null returned, so TryToCatchErrors ends at its
		/// null check without retry.
		/// </summary>
		private InfoDataEntity<bool> CallBackupNow()
		{
			dataSourceClient.BackupNow();
			return null;
		}

		private InfoDataEntity<string[]> CallGenerateAlternateBackupCodes()
		{
			return dataSourceClient.GenerateAlternateBackupCodes();
		}

		private InfoDataEntity<bool> CallGenerateSendAlternateEmailValidationCode()
		{
			return accountClient.GenerateSendAlternateEmailValidationCode();
		}

		private InfoDataEntity<AccountInfoEntity> CallGetAccountInfo()
		{
			return accountClient.GetAccountInfo();
		}

		private InfoDataEntity<BackupJobEntity> CallGetBackupJob()
		{
			return dataSourceClient.GetBackupJob();
		}

		private InfoDataEntity<string> CallGetConnectionCacheID()
		{
			return dataSourceClient.GetConnectionCacheID();
		}

		private InfoDataEntity<string> CallGetConnectionOverridesHash()
		{
			return dataSourceClient.GetConnectionOverridesHash();
		}

		private InfoDataEntity<DataSourceInfoEntity> CallGetDataSourceInfo()
		{
			return dataSourceClient.GetDataSourceInfo();
		}

		private InfoMultipleDataEntity<DataSourceSettingHistoryEntity> CallGetDataSourceSettingHistories()
		{
			return dataSourceClient.GetDataSourceSettingHistories();
		}

		private InfoDataEntity<DuoSettingsEntity> CallGetDuoSettings()
		{
			return accountClient.GetDuoSettings();
		}

		private InfoDataEntity<bool> CallGetForcePublicIPValidation()
		{
			return accountClient.GetForcePublicIPValidation();
		}

		private InfoMultipleDataEntity<GroupInfoEntity> CallGetGroupInfos()
		{
			return dataSourceClient.GetGroupInfos();
		}

		private InfoMultipleDataEntity<string> CallGetGroupNames()
		{
			return dataSourceClient.GetGroupNames();
		}

		private InfoMultipleDataEntity<ConnectionHistoryEntity> CallGetHistoryDeleted()
		{
			return dataSourceClient.GetHistoryDeleted();
		}

		private InfoMultipleDataEntity<string> CallGetLoggedUserNames()
		{
			return dataSourceClient.GetLoggedUserNames();
		}

		private InfoMultipleDataEntity<string> CallGetLogProfilers()
		{
			return dataSourceClient.GetLogProfilers();
		}

		private InfoMultipleDataEntity<string> CallGetMachineNames()
		{
			return dataSourceClient.GetMachineNames();
		}

		private InfoMultipleDataEntity<ConnectionLogEntity> CallGetOpenedConnections()
		{
			return dataSourceClient.GetOpenedCOnnections();
		}

		private InfoDataEntity<string> CallGetPersonnalConnectionCacheID()
		{
			return dataSourceClient.GetPersonnalConnectionCacheID();
		}

		private InfoDataEntity<string> CallGetPersonnalConnections()
		{
			return dataSourceClient.GetPersonnalConnections();
		}

		private InfoMultipleDataEntity<RepositoryEntity> CallGetRepositories()
		{
			return dataSourceClient.GetRepositories();
		}

		private InfoMultipleDataEntity<RoleInfoEntity> CallGetRoleInfos()
		{
			return dataSourceClient.GetRoleInfos();
		}

		private InfoMultipleDataEntity<RoleEntity> CallGetRoles()
		{
			return dataSourceClient.GetRoles();
		}

		private InfoMultipleDataEntity<byte[]> CallGetServerVersions()
		{
			return dataSourceClient.GetServerVersions();
		}

		private InfoMultipleDataEntity<RemoteCommandDefinition> CallGetRemoteCommandDefinitions()
		{
			return dataSourceClient.GetRemoteCommandDefinitions();
		}

		private InfoMultipleDataEntity<TwoFactorAuthenticationType> CallGetTwoFactorAvailable()
		{
			return dataSourceClient.GetTwoFactorAvailable();
		}

		private InfoMultipleDataEntity<TwoFactorAuthenticationType> CallGetTwoFactorSupportedType()
		{
			return dataSourceClient.GetTwoFactorSupportedType();
		}

		private InfoMultipleDataEntity<UserInfoEntity> CallGetUserInfos()
		{
			return dataSourceClient.GetUserInfos();
		}

		private InfoMultipleDataEntity<string> CallGetUserNames()
		{
			return dataSourceClient.GetUserNames();
		}

		private InfoMultipleDataEntity<UserEntity> CallGetUsers()
		{
			return dataSourceClient.GetUsers();
		}

		private InfoMultipleDataEntity<string> CallGetUsersLocked()
		{
			return dataSourceClient.GetUsersLocked();
		}

		/// <summary>
		/// Like CallBackupNow, the client call's result is discarded and null returned.
		/// </summary>
		private InfoDataEntity<bool> CallKeepAlive()
		{
			dataSourceClient.KeepAlive();
			return null;
		}

		private InfoMultipleDataEntity<ServerUserType> CallSupportedServerUserTypes()
		{
			return dataSourceClient.SupportedServerUserTypes();
		}

		#region Logger
		/// <summary>
		/// The message is prefixed with a localized resource string and logged at Error level.
		/// </summary>
		private static void LogError(string message)
		{
			AppContext.Profiler.Log(LocalizedStrings.GetString(569643) + message, ProfilerLevel.Error);
		}

		#endregion Logger

		/// <summary>
		/// Converts the stored log entry when invoked, so every retry converts it again.
		/// </summary>
		private sealed class LogSaveClosure
		{
			internal RDMOLogEntry LogEntry;
			internal DataSourceWebProxy Owner;

			internal SaveInfoEntity SaveLogEntry()
			{
				return Owner.dataSourceClient.AddLogEntry(LogEntry.ToLogEntryEntity());
			}
		}

		/// <summary>
		/// Carries the user and password so AddUser can run as a parameterless delegate that can be
		/// repeated.
		/// </summary>
		private sealed class UserSaveClosure
		{
			internal UserEntity User;
			internal string Password;
			internal DataSourceWebProxy Owner;

			internal SaveInfoEntity SaveUser()
			{
				return Owner.dataSourceClient.AddUser(User, Password);
			}
		}

		/// <summary>
		/// The user info is converted to its entity form on each invocation, not when the closure
		/// is built.
		/// </summary>
		private sealed class UserInfoSaveClosure
		{
			internal RDMOUserInfo UserInfo;
			internal string Password;
			internal DataSourceWebProxy Owner;

			internal SaveInfoEntity SaveUserInfo()
			{
				return Owner.dataSourceClient.AddUserInfo(UserInfo.ToUserInfoEntity(), Password);
			}
		}

		/// <summary>
		/// Both passwords are resent unchanged on a retry.
		/// </summary>
		private sealed class PasswordChangeClosure
		{
			internal string OldPassword;
			internal string NewPassword;
			internal DataSourceWebProxy Owner;

			internal SaveInfoEntity SaveNewPassword()
			{
				return Owner.dataSourceClient.ChangePassword(OldPassword, NewPassword);
			}
		}

		/// <summary>
		/// The connection list is copied to an array, and the settings converted, on each call.
		/// </summary>
		private sealed class SecurityProviderClosure
		{
			internal List<ConnectionInfoEntity> Connections;
			internal RDMODataSourceSettings SecuritySettings;
			internal DataSourceWebProxy Owner;

			internal SaveInfoEntity SaveSecurityProvider()
			{
				return Owner.dataSourceClient.ChangeSecurityProvider(Connections.ToArray(), SecuritySettings.ToDataSourceSettingsEntity());
			}
		}

		/// <summary>
		/// The attachment is cast to AttachmentItemEntity and converted when the delete runs.
		/// </summary>
		private sealed class AttachmentDeleteClosure
		{
			internal RDMOAttachmentItem Attachment;
			internal DataSourceWebProxy Owner;

			internal DeleteInfoEntity DeleteAttachmentItem()
			{
				return Owner.dataSourceClient.DeleteAttachment(((AttachmentItemEntity)Attachment).ToAttachmentItem());
			}
		}

		/// <summary>
		/// The connection is identified to the client only by its ID in string form.
		/// </summary>
		private sealed class ConnectionDeleteClosure
		{
			internal Connection Connection;
			internal DataSourceWebProxy Owner;

			internal DeleteInfoEntity DeleteConnectionItem()
			{
				return Owner.dataSourceClient.DeleteConnection(Connection.ID.ToString());
			}
		}

		/// <summary>
		/// Deletes a setting-history entry by its integer identifier.
		/// </summary>
		private sealed class HistoryDeleteClosure
		{
			internal int HistoryId;
			internal DataSourceWebProxy Owner;

			internal DeleteInfoEntity DeleteHistoryItem()
			{
				return Owner.dataSourceClient.DeleteDataSourceSettingHistory(HistoryId);
			}
		}
	}
}

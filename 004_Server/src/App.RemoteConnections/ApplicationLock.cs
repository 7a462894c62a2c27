/*
 * Implements the application lock by forwarding lock settings and credentials to the static
 * LockStateStore and by running the unlock sequence. TryUnlock is the entry point: it calls
 * Authenticate, which runs biometry, two authenticator validations and then the credential prompt
 * in that order. If all pass, it unlocks the current data source when that source is locked. All
 * lock state lives in LockStateStore, so every instance of this class reads and writes the same
 * values. RefreshLockState recomputes the locked flag from the stored secrets.
 */
namespace App.RemoteConnections
{
    using System;
    using System.Text;
    
    
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.Secret;
    using Daldevel.Authenticator;
    using Daldevel.Crypto;
    using Services.Core;
    
    /// <summary>
    /// Serves both as the lock status source and as the credential resolver, but holds no lock
    /// state of its own except the authentication guard.
    /// </summary>
    public class ApplicationLock : ILockStatus, ICredentialResolver
    {

        #region Members

        /// <summary>
        /// Guards TryUnlock against re-entry, so that a second request made while a prompt is open
        /// returns false instead of opening another prompt.
        /// </summary>
        bool isAuthenticating = false;

        #endregion


        #region Constructors

        public ApplicationLock() { }
        #endregion
        #region Properties

        /// <summary>
        /// Each of these read-only flags reads LockStateStore directly, so changes made elsewhere
        /// are visible without refreshing this object.
        /// </summary>
        public bool IsLockOnExit => LockStateStore.IsLockOnExit;

        public bool IsLockEnabledOnStartup => LockStateStore.IsLockEnabledOnStartup;

        public bool IsTouchIdSupported => LockStateStore.IsTouchIdSupported;

        public bool IsPasswordRequired => LockStateStore.IsPasswordRequired;

        public bool IsYubikeyRequired => LockStateStore.IsYubikeyRequired;

        public string PinCode
        {
            get => LockStateStore.PinCode;
            set => LockStateStore.PinCode = value;
        }

        public string ApplicationLockLabel => LocalizedStrings.GetString(0x7376);

        public bool IsLocked => LockStateStore.IsLocked;

        public bool IsBiometryRequired
        {
            get => LockStateStore.IsBiometryRequired;
            set => LockStateStore.IsBiometryRequired = value;
        }

        public string LockScreenMessage => LocalizedStrings.GetString(0x87224);

        public string Passcode
        {
            get => LockStateStore.Passcode;
            set => LockStateStore.Passcode = value;
        }

        #endregion


        #region Methods

        public void ResetLock() => LockStateStore.ResetLock();

        public void ClearCredentials() => LockStateStore.ClearCredentials();

        /// <summary>
        /// Returns true when the application lock or the gateway lock was released, or when neither
        /// was set; returns false when authentication or the data source unlock fails.
        /// </summary>
        public bool TryUnlock(string promptMessage)
        {
            // Nothing to do unless the application or the gateway is locked.
            if ((!this.IsLocked) && !GatewayConfig.IsLocked) return true;
            if (isAuthenticating) return false;

            this.isAuthenticating = true;

            try
            {
                // Authenticate clears LockStateStore.IsLocked on success, so a data source failure
                // below has to restore the lock explicitly.
                if (!Authenticate(promptMessage)) return false;
                if ((GatewayConfig.CurrentDataSource != null) && (GatewayConfig.CurrentDataSource.IsLocked))
                {
                    if (!ConnectionHelpers.CurrentDataSource.Unlock())
                    {
                        // The user passed authentication but the data source stayed locked, so the
                        // application is locked again to keep both states consistent.
                        this.SetLockedState(true);
                        return false;
                    }
                }
                return true;
            }
            finally
            {
                // Runs on every exit path, including exceptions, so the guard never stays set and
                // later unlock attempts are not refused.
                this.isAuthenticating = false;
            }
        }

        /// <summary>
        /// With no passcode, PIN or password hash stored, the lock depends only on biometry. For
        /// example, biometry required with all three empty gives locked, and biometry off gives
        /// unlocked. Any stored secret always forces locked.
        /// </summary>
        public void RefreshLockState()
        {
            if (string.IsNullOrEmpty(LockStateStore.Passcode) && string.IsNullOrEmpty(LockStateStore.PinCode) && string.IsNullOrEmpty(LockStateStore.PasswordHash))
                LockStateStore.IsLocked = LockStateStore.IsBiometryRequired;
            else
                LockStateStore.IsLocked = true;
        }

        public void SetLockedState(bool locked) => LockStateStore.SetLockedState(locked);


        public void StorePassword(string promptMessage) => LockStateStore.StorePassword(promptMessage);
        
        /// <summary>
        /// When application logon checking is off, all checks are skipped and the application is
        /// simply marked unlocked. Otherwise the first failing check stops the sequence and leaves
        /// IsLocked unchanged.
        /// </summary>
        static bool Authenticate(string promptMessage)
            {
            if (LockStateStore.CheckApplicationLogon)
            {
                if (!AuthenticateBiometry()) return false;
                if (!AuthenticatorRegistry.YubikeyDescriptor.Validate()) return false;
                if (!AuthenticatorRegistry.GoogleAuthenticatorDescriptor.Validate()) return false;

                if (!AuthenticateCredentials(promptMessage)) return false;
            }

            LockStateStore.IsLocked = false;

            return true;
        }
        
        /// <summary>
        /// Takes the stamp of the first default data source and also caches it in
        /// LockStateStore.VersionStamp as a side effect. It yields an empty string when no data
        /// sources exist or the stamp is empty.
        /// </summary>
        static void GetVersionStamp(out string versionStamp)
        {
            versionStamp = string.Empty;
            if (AppSettings.Defaults.DataSources.Length == 0)
                return;
            
            LockStateStore.VersionStamp = AppSettings.Defaults.DataSources[0].VersionStamp;
            if (string.IsNullOrEmpty(LockStateStore.VersionStamp))
                return;
            versionStamp = LockStateStore.VersionStamp;
        }

        /// <summary>
        /// Returns true at once when biometry is not required. Otherwise it succeeds only when the
        /// policy evaluation succeeds, and a user cancel fails silently.
        /// </summary>
        static bool AuthenticateBiometry()
        {
            if (!LockStateStore.IsBiometryRequired)
                return true;

            if (MacOSVersion.CurrentVersion() >= MacOSVersion.RequiredVersion)
            {
                var availability = AuthenticationGate.CanEvaluatePolicy(true);
                if (availability.Succeeded)
                {
                    var evaluation = AuthenticationGate.EvaluatePolicy(
                        true,
                        string.Format(ConnectionErrorMessages.UnlockX, AppContext.Current.ApplicationDescription),
                        string.Empty
                        );
                    // A result with details is treated as a hard failure and shown as an error,
                    // unless the user cancelled.
                    if (evaluation.HasDetails)
                    {
                        if (evaluation.Code != MyBiometricAuthHelper.BiometricAuthErrorCode.UserCanceled)
                        {
                            var message = evaluation.Message;
                            if (string.IsNullOrEmpty(message))
                                message = ConnectionErrorMessages.BiometryAuthenticationFailed;

                            AppContext.UserNotifier.ShowError(message, evaluation.Reason, false);
                        }
                        return false;
                    }
                    else
                        if (!evaluation.Succeeded)
                        if (evaluation.Code != MyBiometricAuthHelper.BiometricAuthErrorCode.UserCanceled)
                            AppContext.UserNotifier.ShowWarning(ConnectionErrorMessages.BiometryAuthenticationFailed);

                    // A failure without details shows only a warning, again unless the user
                    // cancelled.
                    return evaluation.Succeeded;
                }
                else
                    if (availability.HasDetails)
                {
                    // After a biometry lockout, the policy is evaluated with false, and success
                    // retries the whole biometric check recursively.
                    if (availability.Code == MyBiometricAuthHelper.BiometricAuthErrorCode.BiometryLockout)
                    {
                        var unlock = AuthenticationGate.EvaluatePolicy(
                           false,
                            ConnectionErrorMessages.UnlockBiometryAuthentication,
                            null
                            );
                        if (unlock.Succeeded)
                            return AuthenticateBiometry();
                        if (unlock.Code != MyBiometricAuthHelper.BiometricAuthErrorCode.UserCanceled)
                        {
                            var message = unlock.Message;
                            if (string.IsNullOrEmpty(message))
                                message = ConnectionErrorMessages.FailedToUnlockBiometryAuthentication;

                            AppContext.UserNotifier.ShowError(message, unlock.Reason, false);
                        }
                        return false;
                    }

                    // Any other availability error is reported, falling back to a generic message
                    // when the platform gives none.
                    var error = availability.Message;
                    if (string.IsNullOrEmpty(error))
                        error = ConnectionErrorMessages.CantAuthenticateWithBiometrics;
                    AppContext.UserNotifier.ShowError(error, availability.Reason, false);

                    return false;
                }
            }
            else
            {
                AppContext.UserNotifier.ShowError(
                    ConnectionErrorMessages.BiometryAuthenticationIsOnlyAvailableOnMacOSSierraOrHigher,
                    false
                    );
            }

            // Reached on the unsupported OS version path, and also when availability failed
            // without details, which returns false with no message.
            return false;
        }

        /// <summary>
        /// Chooses between account user authentication and password authentication based on the
        /// data source version stamp.
        /// </summary>
        static bool AuthenticateCredentials(string promptMessage)
        {
            GetVersionStamp(out string versionStamp);

            // Without a version stamp there is nothing to check against, so the credential step
            // passes.
            if (string.IsNullOrEmpty(versionStamp)) return true;

            // Marks the application locked before prompting, so a failed or abandoned prompt
            // leaves it locked.
            LockStateStore.IsLocked = true;


            if (LockStateStore.IsUserAuthentication(versionStamp))
            {
                return LockStateStore.AuthenticateUser(System.Environment.UserName, promptMessage);
            }
            else return LockStateStore.AuthenticatePassword(promptMessage);
        }

        #endregion
    }
}

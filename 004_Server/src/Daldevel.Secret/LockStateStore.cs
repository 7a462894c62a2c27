namespace Daldevel.Secret
{
    using System;
    using App.RemoteConnections;
    using Daldevel.Authenticator;
    using Daldevel.Crypto;

    // The app's lock as the app keeps it: locked or not, the PIN code, passcode and password hash that unlock it,
    // and whether biometry is required.
    public static class LockStateStore
    {
        // the logon kind of a data source whose logon is checked with the user's account
        public const string UserAuthentication = "User";

        public static bool IsLocked { get; set; }

        public static bool IsBiometryRequired { get; set; }

        public static string PinCode { get; set; }

        public static string Passcode { get; set; }

        /// <summary>
        /// Set only by StorePassword and ClearCredentials. It holds a hash, never the typed
        /// password.
        /// </summary>
        public static string PasswordHash { get; private set; }

        public static string VersionStamp { get; set; }

        public static bool IsPasswordRequired
        {
            // A password is required exactly when a hash has been stored.
            get { return !string.IsNullOrEmpty(PasswordHash); }
        }

        public static bool IsYubikeyRequired
        {
            get { return AuthenticatorRegistry.YubikeyDescriptor.IsRequired; }
        }

        // something unlocks the app: a credential, biometry or a second factor
        public static bool CheckApplicationLogon
        {
            get
            {
                // Any one of these is enough. The PIN code and the passcode count only when they
                // are not empty.
                return IsBiometryRequired || IsPasswordRequired || !string.IsNullOrEmpty(PinCode) || !string.IsNullOrEmpty(Passcode)
                    || AuthenticatorRegistry.YubikeyDescriptor.IsRequired || AuthenticatorRegistry.GoogleAuthenticatorDescriptor.IsRequired;
            }
        }

        /// <summary>
        /// Same test as CheckApplicationLogon, so the lock on start-up and the lock on exit can't
        /// be set apart.
        /// </summary>
        public static bool IsLockEnabledOnStartup
        {
            get { return CheckApplicationLogon; }
        }

        public static bool IsLockOnExit
        {
            get { return CheckApplicationLogon; }
        }

        public static bool IsTouchIdSupported
        {
            // The platform is asked on every read, so the result follows the device's current
            // state.
            get { return AuthenticationGate.CanEvaluatePolicy(true).Succeeded; }
        }

        public static void SetLockedState(bool locked)
        {
            IsLocked = locked;
        }

        public static void ClearCredentials()
        {
            PinCode = null;
            Passcode = null;
            // IsBiometryRequired, IsLocked and the second factors are left as they are. ResetLock
            // also clears the first two.
            PasswordHash = null;
        }

        // no lock any more: nothing required, unlocked
        public static void ResetLock()
        {
            ClearCredentials();
            IsBiometryRequired = false;
            IsLocked = false;
        }

        // asks for the lock password and keeps its hash
        public static void StorePassword(string promptMessage)
        {
            string password = App.RemoteConnections.AppContext.UserNotifier.PromptForPassword(promptMessage, null);
            // A cancelled or empty answer keeps the previous hash, so this never turns the
            // password off.
            if (!string.IsNullOrEmpty(password))
                PasswordHash = PasswordHasher.Hash(password);
        }

        public static bool IsUserAuthentication(string logonKind)
        {
            // Case-insensitive: "user" and "USER" both match.
            return string.Equals(logonKind, UserAuthentication, StringComparison.OrdinalIgnoreCase);
        }

        // the user of this session proves it with the device owner's authentication (the account password)
        public static bool AuthenticateUser(string userName, string promptMessage)
        {
            AuthResult result = AuthenticationGate.EvaluatePolicy(false, promptMessage);
            // The reason is shown only when there is one. A failure without a message shows
            // nothing.
            if (!result.Succeeded && !string.IsNullOrEmpty(result.Message))
                App.RemoteConnections.AppContext.UserNotifier.ShowWarning(result.Message);
            return result.Succeeded;
        }

        // asks for the lock password (or PIN code, or passcode) and checks it
        public static bool AuthenticatePassword(string promptMessage)
        {
            string password = App.RemoteConnections.AppContext.UserNotifier.PromptForPassword(promptMessage, null);
            // Null counts as a cancel, so no warning is shown, unlike a wrong password.
            if (password == null)
                return false;

            // Any configured secret unlocks: the hashed password, or the PIN code or passcode
            // compared as typed. If none is set, every answer fails.
            bool valid = (IsPasswordRequired && PasswordHasher.Verify(password, PasswordHash))
                || (!string.IsNullOrEmpty(PinCode) && password == PinCode)
                || (!string.IsNullOrEmpty(Passcode) && password == Passcode);
            if (!valid)
                App.RemoteConnections.AppContext.UserNotifier.ShowWarning("Invalid password.");
            return valid;
        }
    }
}

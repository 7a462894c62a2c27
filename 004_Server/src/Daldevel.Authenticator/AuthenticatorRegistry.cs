namespace Daldevel.Authenticator
{
    using App.RemoteConnections;

    // The second factors the app's lock can ask for.
    public static class AuthenticatorRegistry
    {
        /// <summary>
        /// One shared descriptor per factor. The properties below always return this same instance,
        /// so a Secret set on it is what every Validate call sees.
        /// </summary>
        private static readonly AuthenticatorDescriptor yubikeyDescriptor = new AuthenticatorDescriptor("Yubikey");

        private static readonly AuthenticatorDescriptor googleAuthenticatorDescriptor = new AuthenticatorDescriptor("Google Authenticator");

        public static AuthenticatorDescriptor YubikeyDescriptor
        {
            get { return yubikeyDescriptor; }
        }

        public static AuthenticatorDescriptor GoogleAuthenticatorDescriptor
        {
            get { return googleAuthenticatorDescriptor; }
        }
    }

    // A device or app that gives one-time codes (TOTP) over a secret it shares with the app.
    public class AuthenticatorDescriptor
    {
        public AuthenticatorDescriptor(string name)
        {
            this.Name = name;
        }

        public string Name { get; }

        // the shared secret (Base32); none: this factor is not required
        public string Secret { get; set; }

        /// <summary>
        /// An empty secret counts the same as a null one: the factor is off.
        /// </summary>
        public bool IsRequired
        {
            get { return !string.IsNullOrEmpty(this.Secret); }
        }

        // asks the user for the current code when this factor is required
        public bool Validate()
        {
            // With no secret the check passes without asking the user.
            if (!this.IsRequired)
                return true;

            string code = App.RemoteConnections.AppContext.UserNotifier.PromptForPassword(this.Name + " code", null);
            // A null answer fails at once and shows no warning. Only a wrong code shows a warning.
            if (code == null)
                return false;
            // TwoFactorCore checks the typed code against the shared secret.
            if (TwoFactorCore.CheckCode(null, 0, code, this.Secret, null, null))
                return true;

            App.RemoteConnections.AppContext.UserNotifier.ShowWarning("Invalid " + this.Name + " code.");
            return false;
        }
    }
}

/*
 * Holds the user-facing texts as string constants in three static classes, with the progress text
 * nested under ProgressKind.Messages. Several are composite format strings whose {0} and {1} are
 * filled by string.Format.
 */
namespace App.RemoteConnections
{
    // The texts the app shows about connections and their data sources.
    public static class ConnectionErrorMessages
    {
        /// <summary>
        /// These are const, so their values are compiled into every calling assembly; a changed
        /// text reaches another assembly only after that assembly is rebuilt.
        /// </summary>
        public const string UnableToDetectTheHostAvailability = "Unable to detect the host availability.";
        public const string ConnectionRefusedTheDataSourceRefusesConnectionsFromTheWindowsRDMClient = "Connection refused: the data source refuses connections from the Mac Remote Desktop Manager client.";
        public const string ConnectionRefusedTheDataSourceRefusesConnectionsFromTheWindowsPVMClient = "Connection refused: the data source refuses connections from the Mac Password Vault Manager client.";
        public const string CredentialNotFound = "Credential not found.";
        public const string DaldevelServerWebApiRequirement = "The server's web API requires a newer version of its SQL server.";
        public const string UnableToAuthenticateToTheService = "Unable to authenticate to the service.";
        public const string CertificateFileDoesntExist = "The certificate file doesn't exist.";
        public const string InvalidCertificate = "Invalid certificate.";
        public const string UnableToConnectToTheSpecifiedURL = "Unable to connect to the specified URL.";
        /// <summary>
        /// string.Format(UnlockX, name) fills {0}; shown without formatting, the braces appear
        /// literally.
        /// </summary>
        public const string UnlockX = "Unlock {0}";
        public const string BiometryAuthenticationFailed = "Biometric authentication failed.";
        public const string UnlockBiometryAuthentication = "Unlock with biometric authentication";
        public const string FailedToUnlockBiometryAuthentication = "Failed to unlock with biometric authentication.";
        public const string CantAuthenticateWithBiometrics = "Can't authenticate with biometrics.";
        public const string BiometryAuthenticationIsOnlyAvailableOnMacOSSierraOrHigher = "Biometric authentication is only available on macOS Sierra or higher.";
        /// <summary>
        /// string.Format(NoOpenerForConnectionType, "RDP") gives "No opener is registered for
        /// connections of type RDP."
        /// </summary>
        public const string NoOpenerForConnectionType = "No opener is registered for connections of type {0}.";
        public const string ConnectionNotFound = "Connection not found: {0}";
    }

    public static class AuthenticationMessages
    {
        public const string InitialStartupDelay = "Waiting for the startup delay...";
        /// <summary>
        /// This text and the next one need two arguments, for {0} and {1}; string.Format with only
        /// one argument throws FormatException.
        /// </summary>
        public const string DataSourceVersionCheckFailled = "This data source requires version {0} or later of the application ({1}).";
        public const string DataSourceMaximalVersionCheckFailed = "This data source requires version {0} or earlier of the application ({1}).";
        /// <summary>
        /// Takes one argument, placed where the sentence names the edition.
        /// </summary>
        public const string EnterpriseAndProRDMODatabasesAreOnlySupportedInTheXEdition = "Enterprise and Professional online databases are only supported in the {0} edition.";
        public const string LoadingSessionsFromDataSource = "Loading sessions from data source";
        public const string ApplicationExpired = "The application's licence has expired.";
    }

    public static class ProgressKind
    {
        /// <summary>
        /// Nested, so callers reach the constant as ProgressKind.Messages.CheckHostAvailability.
        /// </summary>
        public static class Messages
        {
            public const string CheckHostAvailability = "Checking host availability...";
        }
    }
}

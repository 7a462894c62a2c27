namespace App.RemoteConnections
{
    // Default values of connections (the country names are in their own part, beside CountryCatalog).
    public static partial class ConnectionDefaults
    {
        public const string CreatedByUnknown = "Unknown";

        /// <summary>
        /// A single space used to join message text with a data source name.
        /// </summary>
        public const string CharSpace = " ";
    }
}

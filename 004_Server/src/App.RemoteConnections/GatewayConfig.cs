namespace App.RemoteConnections
{
    // The app's gateway to its current data source (the one DataSourceManager holds).
    public static class GatewayConfig
    {
        public static DataSource CurrentDataSource
        {
            get { return DataSourceManager.Current; }
        }

        // the current data source is locked until it is unlocked again
        public static bool IsLocked
        {
            // False when there is no current data source.
            get { return (CurrentDataSource != null) && CurrentDataSource.IsLocked; }
        }

        /// <summary>
        /// A single shared instance: Settings always returns this same object, so changes made
        /// through it are seen app-wide.
        /// </summary>
        private static readonly GatewaySettings settings = new GatewaySettings();

        public static GatewaySettings Settings
        {
            get { return settings; }
        }

        public static void Refresh()
        {
        }

        public static void UpdateSerialForRegister(DataSourceSettings dataSourceSettings, DataSource dataSource)
        {
        }

        // the user's own AuthAnvil password server account
        public static Daldevel.RemoteDesktopManager.Business.AccountSettings AccountSettings { get; } = new Daldevel.RemoteDesktopManager.Business.AccountSettings();
    }
}

namespace App.RemoteConnections
{
    // What a data source's connection page shows: its host and database, under their labels.
    public class DataSourceBase
    {
        public DataSource Parent { get; set; }

        /// <summary>
        /// Each of these labels and names is null unless a subclass overrides it.
        /// </summary>
        protected virtual string DatabaseName { get; }

        protected virtual string SchemaLabel { get; }

        protected virtual string HostName { get; }

        protected virtual string HostLabel { get; }
    }
}

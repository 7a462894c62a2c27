namespace App.RemoteConnections
{
    // What a data source's connection page shows: its host and database, under their labels.
    public class DataSourceBase
    {
        public DataSource Parent { get; set; }

        protected virtual string DatabaseName
        {
            get { return this.Parent == null ? null : this.Parent.Name; }
        }

        protected virtual string SchemaLabel
        {
            get { return string.Empty; }
        }

        protected virtual string HostName
        {
            get { return string.Empty; }
        }

        protected virtual string HostLabel
        {
            get { return string.Empty; }
        }
    }
}

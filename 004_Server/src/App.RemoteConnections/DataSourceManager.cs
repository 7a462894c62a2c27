using System;
using System.Collections.Generic;
using System.Linq;

namespace App.RemoteConnections
{
    // The app's data sources and the current one (also reached as CurrentDataSource, DataSourceContext.Current
    // and GatewayConfig.CurrentDataSource).
    public static class DataSourceManager
    {
        /// <summary>
        /// Each data source is kept at most once per ID. Every read and write of the list holds a
        /// lock on it.
        /// </summary>
        private static readonly List<DataSource> dataSources = new List<DataSource>();

        private static DataSource current;

        public static DataSource Current
        {
            get { return current; }
            // Setting a data source also saves it into the list, replacing any entry with the same
            // ID. Setting null clears the current one and leaves the list untouched.
            set
            {
                current = value;
                if (value != null)
                {
                    Save(value);
                }
            }
        }

        public static DataSource[] DataSources
        {
            // Returns a snapshot copy, so callers can enumerate it while other threads save.
            get { lock (dataSources) { return dataSources.ToArray(); } }
        }

        public static DataSource GetDataSource(Guid id)
        {
            lock (dataSources)
            {
                return dataSources.FirstOrDefault(d => d.ID == id);
            }
        }

        // keeps the data source's definition, in place of the one with the same id
        public static void Save(DataSource dataSource)
        {
            lock (dataSources)
            {
                // Removing before adding keeps IDs unique. A re-saved entry moves to the end of
                // the list.
                dataSources.RemoveAll(d => d.ID == dataSource.ID);
                dataSources.Add(dataSource);
            }
        }

        public static void RaiseDataChanged()
        {
        }
    }

    public static class DataSourceContext
    {
        public static DataSource Current
        {
            get { return DataSourceManager.Current; }
        }

        // takes the saved definition of the current data source again
        public static void Refresh()
        {
            if (DataSourceManager.Current == null)
            {
                return;
            }
            DataSource saved = DataSourceManager.GetDataSource(DataSourceManager.Current.ID);
            // This compares references, so the saved entry is reassigned only when it is a
            // different object from the current one.
            if (saved != null && saved != DataSourceManager.Current)
            {
                DataSourceManager.Current = saved;
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using App.RemoteConnections;
using Daldevel.RemoteDesktopManager.Business;

namespace Tests.Connections
{
    // A data source held in memory, for the tests that need no server.
    public class MemoryDataSource : DataSource
    {
        public readonly List<Connection> Stored = new List<Connection>();

        public MemoryDataSource(params Connection[] connections)
        {
            this.Name = "Memory";
            this.Stored.AddRange(connections);
        }

        public override Connection[] GetConnections()
        {
            // Every read hands out copies, so editing a returned connection changes nothing stored
            // until it is saved.
            return this.Stored.Select(c => c.Copy(true, false)).ToArray();
        }

        public override bool? SaveConnection(Connection connection)
        {
            // Any entry with the same ID is dropped first, so saving twice keeps one entry, not
            // two.
            this.Stored.RemoveAll(c => c.ID == connection.ID);
            this.Stored.Add(connection.Copy(true, false));
            return true;
        }

        // makes it the current data source and loads it
        public MemoryDataSource Load()
        {
            // Current is set before the reset and load, the same order LoadCurrent in
            // OpenConnectionTests uses.
            DataSourceManager.Current = this;
            ConnectionHelpers.ResetState();
            ConnectionHelpers.LoadDataSource(this);
            return this;
        }
    }
}

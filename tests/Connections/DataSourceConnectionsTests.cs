/*
 * Runs `ConnectionHelpers` against a real WebDAV data source made current, and against in-memory
 * sources for the offline, failing, file and expiry cases. Each test seeds the server through the
 * source itself, then makes it current, resets the helpers' cached state and loads it. A second
 * client of the same file then reads what actually reached the server, apart from the cache. Tests
 * share the static current source and cache, so they run in the serialized collection.
 */
using System;
using System.IO;
using System.Linq;
using App.RemoteConnections;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Tests.WebDav;
using Xunit;

namespace Tests.Connections
{
    // J8: ConnectionHelpers on the current data source, a WebDAV one.
    [Collection("ConnectionHelpers")]
    public class DataSourceConnectionsTests
    {
        private readonly WebDavServer server;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own directory and never
        /// reads another test's file.
        /// </summary>
        private readonly string directory = "helpers/" + Guid.NewGuid().ToString("N");

        public DataSourceConnectionsTests(WebDavServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Each call makes a separate client of the same remote file; the fixture supplies the
        /// host, port and account.
        /// </summary>
        private WebDavConnectionDataSource NewSource()
        {
            return new WebDavConnectionDataSource
            {
                Name = "team", Host = server.Host, Port = server.Port, Username = WebDavServer.UserName,
                Password = WebDavServer.Password, Directory = directory, FileName = "connections.xml",
            };
        }

        // another client of the same file
        private Connection[] OnServer()
        {
            WebDavConnectionDataSource other = NewSource();
            Assert.True(other.Connect());
            return other.GetConnections();
        }

        /// <summary>
        /// Saves the seed entries straight to the server, then installs the source as current.
        /// ResetState must come after that switch so that no cache or connection from an earlier
        /// test carries over.
        /// </summary>
        private WebDavConnectionDataSource Current(params Connection[] stored)
        {
            WebDavConnectionDataSource source = NewSource();
            Assert.True(source.Connect());
            foreach (Connection connection in stored)
            {
                source.SaveConnection(connection);
            }
            DataSourceManager.Current = source;
            ConnectionHelpers.ResetState();
            return source;
        }

        [Fact]
        public void LoadDataSourceFillsTheCacheFromTheServer()
        {
            WebDavConnectionDataSource source = Current(
                new Connection { Name = "Servers", ConnectionType = ConnectionType.Group, GroupMain = "Servers" },
                new Connection { Name = "web", ConnectionType = ConnectionType.RDPConfigured, GroupMain = "Servers" },
                new Connection { Name = "db", ConnectionType = ConnectionType.SSH },
                new Connection { Name = "admin", ConnectionType = ConnectionType.Credential },
                new Connection { Name = "notes", ConnectionType = ConnectionType.Document });

            // Load must succeed and stamp every cached entry with this source's ID.
            Assert.True(ConnectionHelpers.LoadDataSource(source));

            // The group comes first with its child, then the ungrouped entries in name order,
            // matching CompareConnections.
            Assert.Equal(new[] { "Servers", "web", "admin", "db", "notes" }, ConnectionHelpers.Connections.Select(c => c.Name));
            Assert.All(ConnectionHelpers.Connections, c => Assert.Equal(source.ID, c.DataSourceID));
            Assert.Equal("Servers", ConnectionHelpers.Connections.Single(c => c.Name == "web").Parent.Name);
            // Sessions count web and db (2); the group, credential and document count 1 each;
            // ItemCount covers all 5.
            Assert.Equal(new[] { 2, 1, 1, 1, 5 }, new[] { ConnectionHelpers.SessionCount, ConnectionHelpers.GroupCount,
                ConnectionHelpers.CredentialCount, ConnectionHelpers.DocumentCount, ConnectionHelpers.ItemCount });
        }

        [Fact]
        public void SaveConnectionPutsTheConnectionOnTheServerWithItsStamps()
        {
            WebDavConnectionDataSource source = Current();
            ConnectionHelpers.LoadDataSource(source);
            var connection = new Connection { Name = "new", ConnectionType = ConnectionType.RDPConfigured };

            ConnectionHelpers.SaveConnection(source, connection);
            Connection saved = OnServer().Single();
            Assert.Equal(connection.ID, saved.ID);
            Assert.Equal(Environment.UserName, saved.CreatedBy);
            Assert.Null(saved.UpdatedBy);
            // The saved instance itself, not a copy, is what the cache returns by ID.
            Assert.Same(connection, ConnectionHelpers.FindConnection(connection.ID, null));
            Assert.Equal(1, ConnectionHelpers.SessionCount);

            connection.Name = "renamed";
            ConnectionHelpers.SaveConnection(source, connection);
            saved = OnServer().Single();
            Assert.Equal("renamed", saved.Name);
            Assert.Equal(Environment.UserName, saved.UpdatedBy);
        }

        [Fact]
        public void RefreshFindsTheFreshCopiesOfChangedConnections()
        {
            var kept = new Connection { Name = "kept", ConnectionType = ConnectionType.SSH };
            var removed = new Connection { Name = "removed", ConnectionType = ConnectionType.SSH };
            WebDavConnectionDataSource source = Current(kept, removed);
            ConnectionHelpers.LoadDataSource(source);
            // The cached instance is refreshed, not the seed object, since the load cached its own
            // copies.
            Connection loaded = ConnectionHelpers.FindConnection(kept.ID, null);

            WebDavConnectionDataSource other = NewSource();
            Assert.True(other.Connect());
            // Another client changes one entry and deletes the other behind the cache's back, so
            // only a refresh can see it.
            other.SaveConnection(new Connection { ID = kept.ID, Name = "changed", ConnectionType = ConnectionType.SSH });
            other.DeleteConnection(removed);

            RefreshResult result = ConnectionHelpers.RefreshConnection(loaded);
            Assert.True(result.HasRefreshed);
            Assert.Equal("changed", result.Connections.Single().Name);
            Assert.Empty(ConnectionHelpers.RefreshConnections(new[] { removed }).Connections);
            Assert.Equal(1, ConnectionHelpers.ItemCount);
        }

        [Fact]
        public void ImportedConnectionsAreOnTheServerAndInTheCache()
        {
            WebDavConnectionDataSource source = Current();
            ConnectionHelpers.LoadDataSource(source);
            var imported = new[] { new Connection { Name = "a" }, new Connection { Name = "b" } };

            ConnectionHelpers.ImportConnections(imported);

            Assert.Equal(new[] { "a", "b" }, OnServer().Select(c => c.Name).OrderBy(n => n));
            Assert.NotNull(ConnectionHelpers.FindConnection(imported[1].ID, null));
            // Imported entries are saved and cached; assigning data source IDs afterwards stamps
            // every cached entry with the current source.
            ConnectionHelpers.AssignDataSourceIds();
            Assert.All(ConnectionHelpers.Connections, c => Assert.Equal(source.ID, c.DataSourceID));
        }

        [Fact]
        public void UpdateSettingsCommitsThemToTheSavedDataSource()
        {
            WebDavConnectionDataSource source = Current();
            var settings = new DataSourceSettings { CheckMinimalVersionMac = true, RDMMinimalVersionMac = "1.0" };

            ConnectionHelpers.UpdateSettings(settings);

            // The very same settings object must end up both on the current source and on the one
            // DataSourceManager returns by ID.
            Assert.Same(settings, ConnectionHelpers.CurrentDataSource.Settings);
            Assert.Same(settings, DataSourceManager.GetDataSource(source.ID).Settings);
        }

        [Fact]
        public void SetDocumentFilePutsAnImageIntoTheConnection()
        {
            WebDavConnectionDataSource source = Current();
            ConnectionHelpers.LoadDataSource(source);
            var document = new Connection { Name = "diagram", ConnectionType = ConnectionType.Document };
            document.Document.DocumentType = DocumentConnectionType.Image;
            // A unique temp name keeps parallel runs apart; the file name itself is checked
            // against the stored Filename.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(file, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            try
            {
                ConnectionHelpers.SetDocumentFile(document, file);
            }
            finally
            {
                // The file is gone before the server is read, so SetDocumentFile must have copied
                // the bytes into the connection and saved them.
                File.Delete(file);
            }

            Connection saved = OnServer().Single();
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, saved.Document.Data);
            Assert.Equal(Path.GetFileName(file), saved.Document.Filename);
        }

        [Fact]
        public void ResetStateConnectsAgainOnTheNextLoad()
        {
            WebDavConnectionDataSource source = Current(new Connection { Name = "one" });
            ConnectionHelpers.LoadDataSource(source);
            // A wrong password set after the load shows whether the next load reuses the open
            // session or connects again.
            source.Password = "wrong";

            ConnectionHelpers.ResetState();

            Assert.False(source.IsConnected);
            ConnectionHelpers.LoadDataSource(source);
            // Staying disconnected proves ResetState dropped the session and the load tried to
            // reconnect with the bad password.
            Assert.False(source.IsConnected);
        }

        [Fact]
        public void AnUnlicensedFileDataSourceLoadsNothing()
        {
            var file = new FileDataSource(new Connection { Name = "local" });
            DataSourceManager.Current = file;
            ConnectionHelpers.ResetState();

            // Load still reports success, yet no entry is cached and the source is never
            // connected.
            Assert.True(ConnectionHelpers.LoadDataSource(file));

            Assert.DoesNotContain(ConnectionHelpers.Connections, c => c.Name == "local");
            Assert.False(file.IsConnected);
        }

        [Fact]
        public void ADataSourceWhoseActivationThrowsLoadsNothing()
        {
            // Connect throws; the test passes only if loading swallows that exception and caches
            // nothing.
            new FailingDataSource(new Connection { Name = "unreached" }).Load();

            Assert.DoesNotContain(ConnectionHelpers.Connections, c => c.Name == "unreached");
        }

        [Fact]
        public void AnExpiredDataSourceSavesNothing()
        {
            WebDavConnectionDataSource source = Current();
            ConnectionHelpers.LoadDataSource(source);
            // An expiration date in the past makes the following save leave the server untouched.
            source.ExpirationDate = DateTime.Now.AddDays(-1);

            ConnectionHelpers.SaveConnection(source, new Connection { Name = "late" });

            Assert.Empty(OnServer());
        }

        [Fact]
        public void AnEntryDeletedOfflineLeavesTheLocalCopy()
        {
            var gone = new Connection { Name = "gone" };
            // The offline flag is static and process-wide, so it is cleared in finally.
            var source = new OfflineDataSource(new Connection { Name = "kept" }, gone).Load();
            LocalDataSource.IsOfflineMode = true;
            try
            {
                gone.OfflineAction = OfflineAction.Delete;
                // Saving an entry marked for offline deletion keeps that mark and removes it from
                // both the cache and the local store.
                ConnectionHelpers.SaveConnection(source, gone);

                Assert.Equal(OfflineAction.Delete, gone.OfflineAction);
                Assert.Equal(new[] { "kept" }, ConnectionHelpers.Connections.Select(c => c.Name));
                Assert.Equal(new[] { "kept" }, LocalDataSource.GetConnections(source).Select(c => c.Name));
            }
            finally
            {
                LocalDataSource.IsOfflineMode = false;
            }
        }

        /// <summary>
        /// Reports read-write offline mode so that offline saves take the local path.
        /// </summary>
        private class OfflineDataSource : MemoryDataSource
        {
            public OfflineDataSource(params Connection[] connections) : base(connections)
            {
            }

            public override OfflineMode OfflineMode
            {
                get { return OfflineMode.ReadWrite; }
            }
        }

        /// <summary>
        /// Makes every connection attempt throw.
        /// </summary>
        private class FailingDataSource : MemoryDataSource
        {
            public FailingDataSource(params Connection[] connections) : base(connections)
            {
            }

            public override bool Connect()
            {
                throw new InvalidOperationException("unreachable");
            }
        }

        /// <summary>
        /// Reports the File category, which the load treats as unlicensed here.
        /// </summary>
        private class FileDataSource : MemoryDataSource
        {
            public FileDataSource(params Connection[] connections) : base(connections)
            {
            }

            public override DataSourceCategory DataSourceCategory
            {
                get { return DataSourceCategory.File; }
            }
        }
    }
}

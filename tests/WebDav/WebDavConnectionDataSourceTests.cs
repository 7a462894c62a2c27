using System;
using System.IO;
using System.Linq;
using System.Net;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace Tests.WebDav
{
    // J10: a data source kept as one file on the running WebDAV server.
    [Collection(WebDavCollection.Name)]
    public class WebDavConnectionDataSourceTests
    {
        private readonly WebDavServer server;
        private readonly string directory = "sources/" + Guid.NewGuid().ToString("N");

        public WebDavConnectionDataSourceTests(WebDavServer server)
        {
            this.server = server;
        }

        private WebDavConnectionDataSource NewSource(string password = WebDavServer.Password)
        {
            return new WebDavConnectionDataSource
            {
                Name = "team",
                Host = server.Host,
                Port = server.Port,
                Username = WebDavServer.UserName,
                Password = password,
                Directory = directory,
                FileName = "connections.xml",
            };
        }

        private WebDavConnectionDataSource Connected()
        {
            var source = NewSource();
            Assert.True(source.Connect());
            return source;
        }

        [Fact]
        public void SavedConnectionsAreOnTheServerAndLoadAgain()
        {
            var source = Connected();
            Assert.Empty(source.GetConnections());
            Assert.True(source.SaveConnection(new Connection { Name = "web", Host = "web.example" }));
            Assert.True(source.SaveConnection(new Connection { Name = "db", Host = "db.example" }));

            Assert.True(File.Exists(Path.Combine(server.Root, directory, "connections.xml")));
            var loaded = Connected().GetConnections();
            Assert.Equal(new[] { "db.example", "web.example" }, loaded.Select(c => c.Host).OrderBy(h => h));
        }

        [Fact]
        public void SavingAConnectionWithAKnownIdReplacesIt()
        {
            var source = Connected();
            var original = new Connection { Name = "first" };
            source.SaveConnection(original);
            source.SaveConnection(new Connection { Name = "other" });
            Assert.True(source.SaveConnection(new Connection { ID = original.ID, Name = "renamed" }));

            var loaded = Connected().GetConnections();
            Assert.Equal(2, loaded.Length);
            Assert.Equal("renamed", loaded.Single(c => c.ID == original.ID).Name);
        }

        [Fact]
        public void ADeletedConnectionIsGoneAfterAFreshLoad()
        {
            var source = Connected();
            var kept = new Connection { Name = "kept" };
            var deleted = new Connection { Name = "deleted" };
            source.SaveConnection(kept);
            source.SaveConnection(deleted);

            Assert.True(source.DeleteConnection(new Connection { ID = deleted.ID }));

            Assert.Equal(new[] { kept.ID }, Connected().GetConnections().Select(c => c.ID));
        }

        [Fact]
        public void SavingAFolderKeepsTheOtherFolders()
        {
            var source = Connected();
            var first = new Connection { Name = "first", ConnectionType = ConnectionType.ConnectionContainer };
            source.SaveConnection(first);
            source.SaveConnection(new Connection { Name = "second", ConnectionType = ConnectionType.ConnectionContainer });
            source.SaveConnection(new Connection { ID = first.ID, Name = "renamed", ConnectionType = ConnectionType.ConnectionContainer });

            Assert.Equal(new[] { "renamed", "second" }, Connected().GetConnections().Select(c => c.Name).OrderBy(n => n));
        }

        [Fact]
        public void SaveAndDeleteFailWhenTheFileCannotBeRead()
        {
            Directory.CreateDirectory(Path.Combine(server.Root, directory, "connections.xml"));
            var source = Connected();

            Assert.False(source.SaveConnection(new Connection { Name = "new" }));
            Assert.False(source.DeleteConnection(new Connection { Name = "old" }));
        }

        [Fact]
        public void ConnectFailsForAWrongPasswordOrAnUnreachableServer()
        {
            Assert.False(NewSource("wrong").Connect());
            var unreachable = NewSource();
            unreachable.Port = Ports.Free();
            Assert.False(unreachable.Connect());
        }

        [Fact]
        public void AlwaysAskForPasswordConnectsWithTheEnteredPassword()
        {
            var notifier = App.RemoteConnections.AppContext.UserNotifier;
            var previous = notifier.PasswordPrompt;
            notifier.PasswordPrompt = message => WebDavServer.Password;
            try
            {
                var source = NewSource(null);
                source.AlwaysAskForPassword = true;
                Assert.True(source.Connect());
                Assert.Equal(WebDavServer.Password, new NetworkCredential(string.Empty, source.MasterKey).Password);
            }
            finally
            {
                notifier.PasswordPrompt = previous;
            }
        }

        [Fact]
        public void CopyToGivesASourceOnTheSameFile()
        {
            var source = Connected();
            source.SaveConnection(new Connection { Name = "shared" });

            var copy = new WebDavConnectionDataSource();
            source.CopyTo(copy);

            Assert.Equal(source.ID, copy.ID);
            Assert.Equal(WebDavServer.Password, new NetworkCredential(string.Empty, copy.MasterKey).Password);
            Assert.True(copy.Connect());
            Assert.Equal("shared", copy.GetConnections().Single().Name);
        }
    }
}

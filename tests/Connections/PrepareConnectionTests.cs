/*
 * Checks `PrepareConnection` and `PrepareConnections`. They return a clone with the credential
 * resolved from the entry or its group, the domain taken from the host address or the metadata,
 * and the user name formatted with that domain. The loaded entry stays unchanged. Each test loads
 * an in-memory source so credential lookups see the seeded entries. The global RDP display mode
 * changed here is reset in finally.
 */
using System;
using System.Linq;
using App.RemoteConnections;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace Tests.Connections
{
    // J9: PrepareConnection(s)
    [Collection("ConnectionHelpers")]
    public class PrepareConnectionTests
    {
        /// <summary>
        /// Builds a credential entry; tests pass a null domain so the domain must come from the
        /// connection.
        /// </summary>
        private static Connection Credential(string user, string password, string domain)
        {
            return new Connection { Name = "cred", ConnectionType = ConnectionType.Credential, HostUserName = user, HostPassword = password, HostDomain = domain };
        }

        [Fact]
        public void PrepareConnectionResolvesFormatsAndClones()
        {
            Connection credential = Credential("alice", "secret", null);
            // The domain is derived from the host address: "srv01.corp.example.com:3390" gives
            // "corp", and the backslash format then yields "corp\alice".
            var rdp = new Connection
            {
                Name = "srv", ConnectionType = ConnectionType.RDPConfigured, Host = "srv01.corp.example.com:3390",
                CredentialConnectionID = credential.ID.ToString(), DomainOverrideType = DomainOverrideType.HostAddress,
                UserNameFormat = UserNameFormat.DomainBackslashUser, AlternateHostList = new[] { "srv02" },
            };
            new MemoryDataSource(credential, rdp).Load();
            AppSettings.Defaults.RDPDisplayMode = ConnectionDisplayMode.External;
            try
            {
                Connection loaded = ConnectionHelpers.FindConnection(rdp.ID, null);
                Connection prepared = ConnectionHelpers.PrepareConnection(loaded, true, true, false);

                Assert.NotSame(loaded, prepared);
                Assert.Equal(rdp.ID, prepared.ID);
                Assert.Equal("corp\\alice", prepared.HostUserName);
                Assert.Equal("secret", prepared.HostPassword);
                Assert.Equal("corp", prepared.HostDomain);
                // The RDP display-mode default is applied to the prepared clone.
                Assert.Equal(ConnectionDisplayMode.External, prepared.DisplayMode);
                Assert.Null(loaded.HostUserName);
            }
            finally
            {
                AppSettings.Defaults.RDPDisplayMode = ConnectionDisplayMode.None;
            }
        }

        [Fact]
        public void ConnectionInheritsTheCredentialOfItsGroupAndTheMetaInformationDomain()
        {
            Connection credential = Credential("bob", "pw", null);
            // The credential sits on the group; the SSH entry in that group has none of its own
            // and must inherit it.
            var group = new Connection { Name = "Servers", ConnectionType = ConnectionType.Group, GroupMain = "Servers", CredentialConnectionID = credential.ID.ToString() };
            var ssh = new Connection
            {
                Name = "box", ConnectionType = ConnectionType.SSH, GroupMain = "Servers", Host = "box.lab.example",
                DomainOverrideType = DomainOverrideType.MetaInformation, UserNameFormat = UserNameFormat.UserAtDomain,
            };
            // With the metadata override and the user@domain format, the inherited user becomes
            // "bob@LAB".
            ssh.MetaInformation.Domain = "LAB";
            new MemoryDataSource(credential, group, ssh).Load();

            // The SSH entry comes from the cache, while the group is passed as the seed object;
            // both are prepared in input order.
            Connection[] prepared = ConnectionHelpers.PrepareConnections(new[] { ConnectionHelpers.FindConnection(ssh.ID, null), group }, true, false, false, true);

            Assert.Equal(2, prepared.Length);
            Assert.Equal("bob@LAB", prepared[0].HostUserName);
            Assert.Equal("LAB", prepared[0].HostDomain);
            // The group gets the bare user, with no domain added.
            Assert.Equal("bob", prepared[1].HostUserName);
        }

        [Fact]
        public void WithoutCredentialResolutionTheUserStaysAndAnUnknownCredentialChangesNothing()
        {
            // The credential ID is a random GUID, so no credential can be found.
            var rdp = new Connection { Name = "x", ConnectionType = ConnectionType.RDPConfigured, HostUserName = "carol", HostDomain = "D", UserNameFormat = UserNameFormat.DomainBackslashUser, CredentialConnectionID = Guid.NewGuid().ToString() };
            new MemoryDataSource(rdp).Load();

            Assert.Equal("D\\carol", ConnectionHelpers.PrepareConnection(rdp, false, false, false).HostUserName);
            Assert.Equal("D\\carol", ConnectionHelpers.PrepareConnection(rdp, true, false, false).HostUserName);
            // A null connection gives null.
            Assert.Null(ConnectionHelpers.PrepareConnection(null, true, false, false));
        }
    }
}

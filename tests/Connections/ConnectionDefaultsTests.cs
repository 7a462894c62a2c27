/*
 * Checks three `ConnectionHelpers` routines. `ApplyDefaults` fills a new connection from the
 * global `AppSettings.Defaults` and from its type. `CompareConnections` orders connections by
 * group, sort priority, name and type. `ExtractSingleLine` keeps a text's only non-blank line.
 * Tests that change the process-wide defaults restore them in finally, since other tests in the
 * same collection read those defaults.
 */
using App.RemoteConnections;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace Tests.Connections
{
    // J7: ApplyDefaults, CompareConnections, ExtractSingleLine
    [Collection("ConnectionHelpers")]
    public class ConnectionDefaultsTests
    {
        [Fact]
        public void ApplyDefaultsTakesTheAppSettingsAndTheType()
        {
            // Non-default values make it visible that ApplyDefaults copies the settings rather
            // than leaving the connection's own defaults.
            AppSettings.Defaults.DefaultWebBrowserApplication = WebBrowserApplication.Firefox;
            AppSettings.Defaults.DefaultVNCApplication = VNCApplication.ChickenOfTheVNC;
            try
            {
                // External and composition-on are set first so the asserts show ApplyDefaults
                // replacing them with Embedded and false.
                var web = new Connection { DisplayMode = ConnectionDisplayMode.External, DesktopComposition = true };
                ConnectionHelpers.ApplyDefaults(web, ConnectionType.WebBrowser);
                Assert.Equal(WebBrowserApplication.Firefox, web.WebBrowserApplication);
                // The VNC default is copied even onto a web-browser connection, so ApplyDefaults
                // fills these fields whatever the type.
                Assert.Equal(VNCApplication.ChickenOfTheVNC, web.VNC.VNCType);
                Assert.Equal(ConnectionDisplayMode.Embedded, web.DisplayMode);
                Assert.False(web.DesktopComposition);
                // Network level authentication was never set here, yet the test expects it on
                // after ApplyDefaults.
                Assert.True(web.RDP.NetworkLevelAuthentication);

                var amt = new Connection();
                // The AmtKvm type alone switches the AMT support flag on.
                ConnectionHelpers.ApplyDefaults(amt, ConnectionType.AmtKvm);
                Assert.True(amt.Tools.IntelAMTIsSupported);
            }
            finally
            {
                AppSettings.Defaults.DefaultWebBrowserApplication = WebBrowserApplication.Default;
                AppSettings.Defaults.DefaultVNCApplication = VNCApplication.Default;
            }
        }

        [Fact]
        public void SshShellSubModeStaysBehindTheEditionCheck()
        {
            var ssh = new Connection { DisplayMode = ConnectionDisplayMode.External };
            ConnectionHelpers.ApplyDefaults(ssh, ConnectionType.SshShell);
            // SubMode stays 0 and the External mode survives, so the SshShell branch did not apply
            // in this run.
            Assert.Equal(0, ssh.SubMode);
            Assert.Equal(ConnectionDisplayMode.External, ssh.DisplayMode);
        }

        [Fact]
        public void CompareConnectionsOrdersByGroupPriorityNameAndType()
        {
            var ungrouped = new Connection { Name = "A" };
            var groupB = new Connection { Name = "Z", GroupMain = "B" };
            // "a" must sort before "B", so group names compare without case; an ordinal comparison
            // would put "B" (66) before "a" (97).
            var groupA = new Connection { Name = "Z", GroupMain = "a" };
            // Same group and name as groupB, but SortPriority 5 places it first, so priority is
            // compared before the name.
            var priority = new Connection { Name = "Z", GroupMain = "B", SortPriority = 5 };

            Assert.True(ConnectionHelpers.CompareConnections(groupA, ungrouped) < 0);
            Assert.True(ConnectionHelpers.CompareConnections(ungrouped, groupA) > 0);
            Assert.True(ConnectionHelpers.CompareConnections(groupA, groupB) < 0);
            Assert.True(ConnectionHelpers.CompareConnections(priority, groupB) < 0);
            // Null sorts before any connection, and two nulls compare equal.
            Assert.True(ConnectionHelpers.CompareConnections(null, ungrouped) < 0);
            Assert.True(ConnectionHelpers.CompareConnections(ungrouped, null) > 0);
            Assert.Equal(0, ConnectionHelpers.CompareConnections(null, null));
            // A copy compares as 0, so the ordering looks at field values, not at instance
            // identity.
            Assert.Equal(0, ConnectionHelpers.CompareConnections(groupB, groupB.Copy(true, false)));
        }

        [Fact]
        public void CompareConnectionsByNameTheDefaultSortOrTheNameComparer()
        {
            var two = new Connection { Name = "Server 2", ConnectionType = ConnectionType.SSH };
            var ten = new Connection { Name = "server 10", ConnectionType = ConnectionType.SSH };
            // With the default sort, names compare as plain text without case: "server 10"
            // precedes "Server 2" because '1' < '2'.
            Assert.True(ConnectionHelpers.CompareConnections(ten, two) < 0);

            // Turning the default sort off switches to the name comparer, which orders 2 before 10
            // as numbers.
            AppSettings.Defaults.UseDefaultSort = false;
            try
            {
                Assert.True(ConnectionHelpers.CompareConnections(two, ten) < 0);
                var rdp = new Connection { Name = "Server 2", ConnectionType = ConnectionType.RDPConfigured };
                // With equal names, RDPConfigured sorts before SSH, so the type breaks ties.
                Assert.True(ConnectionHelpers.CompareConnections(rdp, two) < 0);
            }
            finally
            {
                AppSettings.Defaults.UseDefaultSort = true;
            }
        }

        /// <summary>
        /// The one non-blank line comes back untrimmed. Text whose lines are all blank, or that has
        /// two non-blank lines, gives null.
        /// </summary>
        [Theory]
        [InlineData("\n  only line \r\n\n", "  only line ")]
        [InlineData(" \n\t\n", null)]
        [InlineData("first\nsecond", null)]
        public void ExtractSingleLineGivesTheOnlyNonBlankLine(string text, string expected)
        {
            Assert.Equal(expected, ConnectionHelpers.ExtractSingleLine("id", text));
        }
    }
}

/*
 * Checks how the connection OS detector classifies a connection. It first reads the metadata OS
 * text and falls back to DefaultOS only when that text is empty. Some connection types override
 * both. A null connection gives Unknown or false. Each case is built by the `WithOS` helper and
 * passed to `DetectOSType` or to one of the `Is…Connection` predicates.
 */
using System.Linq;
using App.RemoteConnections;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace Tests.Catalogs
{
    public class ConnectionOsDetectorTests
    {
        /// <summary>
        /// Builds an RDPConfigured connection whose `MetaInformation.OS` carries the text under
        /// test. DefaultOS defaults to empty, so only the metadata is seen unless a caller passes a
        /// fallback.
        /// </summary>
        private static Connection WithOS(string os, string defaultOS = "", ConnectionType type = ConnectionType.RDPConfigured)
        {
            Connection connection = new Connection { ConnectionType = type, DefaultOS = defaultOS };
            connection.MetaInformation.OS = os;
            return connection;
        }

        [Fact]
        public void DetectsTheOSOfAConnection()
        {
            Assert.Equal(OSType.Windows, ConnectionOsDetector.DetectOSType(WithOS("Windows Server 2016")));
            Assert.Equal(OSType.Mac, ConnectionOsDetector.DetectOSType(WithOS("macOS 13 Ventura")));
            Assert.Equal(OSType.Linux, ConnectionOsDetector.DetectOSType(WithOS("Debian Linux")));
            // A name matched by none of the three families gives Unknown rather than a guess.
            Assert.Equal(OSType.Unknown, ConnectionOsDetector.DetectOSType(WithOS("FreeBSD")));
            Assert.Equal(OSType.Unknown, ConnectionOsDetector.DetectOSType(null));
        }

        [Fact]
        public void SupportedPlatformsAreTheTablesPlatformNames()
        {
            string[] platforms = ConnectionOsDetector.SupportedPlatforms;
            // The count is taken after Distinct, so a repeated platform name adds nothing toward
            // the expected number.
            Assert.Equal(49, platforms.Distinct().Count());
            Assert.DoesNotContain(string.Empty, platforms);
            // Each family must be reachable from at least one table entry, so the names fed to the
            // detector must match its own rules.
            Assert.Contains(platforms, platform => ConnectionOsDetector.IsWindowsConnection(WithOS(platform)));
            Assert.Contains(platforms, platform => ConnectionOsDetector.IsMacConnection(WithOS(platform)));
            Assert.Contains(platforms, platform => ConnectionOsDetector.IsLinuxConnection(WithOS(platform)));
        }

        [Fact]
        public void WindowsIsReadFromTheMetaInformationElseFromTheDefaultOS()
        {
            Assert.True(ConnectionOsDetector.IsWindowsConnection(WithOS("", "Windows 10")));
            Assert.False(ConnectionOsDetector.IsWindowsConnection(WithOS("", "Ubuntu")));
            // A non-empty metadata OS wins: "Ubuntu" hides the "Windows 10" fallback.
            Assert.False(ConnectionOsDetector.IsWindowsConnection(WithOS("Ubuntu", "Windows 10")));
        }

        [Fact]
        public void SomeConnectionTypesTellTheOS()
        {
            // SFTP is reported as Windows even though its metadata names a Linux distribution, so
            // this type outranks the OS text.
            Assert.True(ConnectionOsDetector.IsWindowsConnection(WithOS("Ubuntu", "", ConnectionType.SFTP)));
            // An SSH connection with no OS text at all counts as Mac.
            Assert.True(ConnectionOsDetector.IsMacConnection(WithOS("", "", ConnectionType.SSH)));
            // SSH defers to explicit OS text: "Ubuntu Linux" still gives Linux.
            Assert.Equal(OSType.Linux, ConnectionOsDetector.DetectOSType(WithOS("Ubuntu Linux", "", ConnectionType.SSH)));
            Assert.False(ConnectionOsDetector.IsLinuxConnection(WithOS("", "", ConnectionType.SSH)));
            Assert.False(ConnectionOsDetector.IsMacConnection(null));
        }
    }
}

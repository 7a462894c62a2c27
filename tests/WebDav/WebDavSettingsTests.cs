using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using App.RemoteConnections;
using Daldevel.RemoteDesktopManager.Business;
using DaldevelProtocols;
using Xunit;

namespace Tests.WebDav
{
    // J11: WebDavSettings from a session entry's WebDAV settings, and the client it creates.
    [Collection(WebDavCollection.Name)]
    public class WebDavSettingsTests
    {
        private readonly WebDavServer server;

        public WebDavSettingsTests(WebDavServer server)
        {
            this.server = server;
        }

        private static SessionEntry Entry(Action<WebDavConnectionSettings> set)
        {
            var connection = new Connection();
            set(connection.WebDav);
            return new SessionEntry { Connection = connection };
        }

        [Fact]
        public void CreateClientConnectsWithTheEntrysServerAndCredentials()
        {
            var settings = new WebDavSettings(Entry(w =>
            {
                w.Host = server.Host;
                w.Port = server.Port;
                w.UserName = WebDavServer.UserName;
                w.Password = WebDavServer.Password;
            }));

            var client = (WebDavClient)settings.CreateClient();

            Assert.Equal(ProxyType.None, client.ProxyType);
            Assert.Equal(CompletionCode.Success, client.Connect());
        }

        [Fact]
        public void APasswordAskedForIsNotGivenToTheClient()
        {
            var settings = new WebDavSettings(Entry(w =>
            {
                w.Host = server.Host;
                w.Port = server.Port;
                w.UserName = WebDavServer.UserName;
                w.Password = WebDavServer.Password;
                w.AlwaysAskForPassword = true;
            }));

            var client = (WebDavClient)settings.CreateClient();

            Assert.Null(client.Password);
            Assert.Equal(CompletionCode.AuthenticationFailed, client.Connect());
        }

        [Theory]
        [InlineData(ProxyTunnelType.Http, ProxyType.Http)]
        [InlineData(ProxyTunnelType.Socks4, ProxyType.Socks4)]
        [InlineData(ProxyTunnelType.Socks4A, ProxyType.Socks4A)]
        [InlineData(ProxyTunnelType.Socks5, ProxyType.Socks5)]
        public void TheProxyTypesAreMapped(ProxyTunnelType tunnel, ProxyType expected)
        {
            var settings = new WebDavSettings(Entry(w =>
            {
                w.UseProxy = true;
                w.ProxyType = tunnel;
                w.ProxyHost = "proxy.test";
                w.ProxyPort = 3128;
                w.ProxyUserName = "proxy-user";
                w.SafeProxyPassword = "proxy-secret";
            }));

            var client = (WebDavClient)settings.CreateClient();

            Assert.Equal(expected, client.ProxyType);
            Assert.Equal("proxy.test:3128:proxy-user", client.ProxyHost + ":" + client.ProxyPort + ":" + client.ProxyUser);
            Assert.Equal("proxy-secret", new NetworkCredential(string.Empty, client.ProxyPassword).Password);
        }

        [Fact]
        public void AnSshTunnelsPrivateKeyIsWrittenToAnOwnerOnlyFile()
        {
            const string key = "-----BEGIN OPENSSH PRIVATE KEY-----\nabc\n-----END OPENSSH PRIVATE KEY-----\n";
            var settings = new WebDavSettings(Entry(w =>
            {
                w.UseWebDavOverSsh = true;
                w.SshHost = "ssh.test";
                w.SshPort = 2222;
                w.SshUserName = "ssh-user";
                w.PrivateKeyType = PrivateKeyType.PrivateKey;
                w.PrivateKeyData = key;
                w.PrivateKeyOverrideUsername = "key-user";
            }));
            try
            {
                Assert.Equal(key, File.ReadAllText(settings.SshKeyFileName));
                Assert.Equal("600", Mode(settings.SshKeyFileName));

                var client = (WebDavClient)settings.CreateClient();

                Assert.Equal(ProxyType.Ssh, client.ProxyType);
                Assert.Equal("ssh.test:2222:key-user", client.ProxyHost + ":" + client.ProxyPort + ":" + client.ProxyUser);
                Assert.Equal(settings.SshKeyFileName, client.SshKeyPath);
            }
            finally
            {
                File.Delete(settings.SshKeyFileName);
                File.Delete(settings.SshKeyFileName.Substring(0, settings.SshKeyFileName.Length - ".key".Length));
            }
        }

        private static string Mode(string path)
        {
            using (var stat = Process.Start(new ProcessStartInfo("stat", "-c %a " + path) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string mode = stat.StandardOutput.ReadToEnd().Trim();
                stat.WaitForExit();
                return mode;
            }
        }
    }
}

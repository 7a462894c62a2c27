/*
 * Opens entries of the current WebDAV data source through `ConnectionLauncher`. It checks that an
 * RDP entry connects to a loopback listener, registers its session and unregisters it once the
 * host hangs up. It also checks that an unknown ID and a type without an opener are refused with a
 * traced message. Global settings and trace listeners touched here are restored in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using App.RemoteConnections;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Tests.WebDav;
using Xunit;

namespace Tests.Connections
{
    // J19: ConnectionLauncher.OpenConnection opens an entry of the current data source by id.
    [Collection("ConnectionHelpers")]
    public class OpenConnectionTests
    {
        private readonly WebDavServer server;

        public OpenConnectionTests(WebDavServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Each call uses a fresh directory, seeds it, makes the source current, resets cached
        /// state and requires the load to succeed.
        /// </summary>
        private void LoadCurrent(params Connection[] stored)
        {
            var source = new WebDavConnectionDataSource
            {
                Name = "team", Host = server.Host, Port = server.Port, Username = WebDavServer.UserName,
                Password = WebDavServer.Password, Directory = "open/" + Guid.NewGuid().ToString("N"), FileName = "connections.xml",
            };
            Assert.True(source.Connect());
            foreach (Connection connection in stored)
            {
                source.SaveConnection(connection);
            }
            DataSourceManager.Current = source;
            ConnectionHelpers.ResetState();
            Assert.True(ConnectionHelpers.LoadDataSource(source));
        }

        [Fact]
        public void AnRdpEntryOpensInASandboxedSessionThatReachesItsHost()
        {
            // Port 0 lets the OS pick a free loopback port, which the entry then uses as its Port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The RDP entry refers to this credential by its ID string, so the user comes from the
            // credential and the domain from the entry.
            var credential = new Connection { Name = "admin", ConnectionType = ConnectionType.Credential, HostUserName = "alice", HostPassword = "pw" };
            var rdp = new Connection
            {
                Name = "desktop", ConnectionType = ConnectionType.RDPConfigured, Host = "127.0.0.1",
                Port = ((IPEndPoint)listener.LocalEndpoint).Port, HostDomain = "LAB", CredentialConnectionID = credential.ID.ToString(),
            };
            rdp.RDP.DesktopWidth = 800;
            rdp.RDP.DesktopHeight = 600;
            LoadCurrent(credential, rdp);
            // The sandboxed RDP path points at the test output directory and is cleared again in
            // finally.
            AppSettings.Defaults.SandboxedRDPPath = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                Assert.True(new ConnectionLauncher().OpenConnection(rdp.ID.ToString(), null, null, null, OpenConnectionMode.Normal));

                // The listener was started before opening, so the session's connection waits in
                // its backlog until accepted here.
                Task<TcpClient> accept = listener.AcceptTcpClientAsync();
                Assert.True(accept.Wait(TimeSpan.FromSeconds(15)), "the session did not connect");
                using (TcpClient client = accept.Result)
                {
                    client.GetStream().ReadTimeout = 15000;
                    // The first line sent carries the resolved user and domain and the 800x600
                    // size. The depth is 0 because it was never set.
                    Assert.Equal("HELLO user=alice domain=LAB size=800x600 depth=0", new StreamReader(client.GetStream()).ReadLine());
                    Assert.IsAssignableFrom<IRDPSession>(SessionRegistry.Find(rdp.ID).ConnectionResult.Session);
                }
                // the host closed: the helper ends and the session leaves the registry
                Assert.True(SpinWait.SpinUntil(() => SessionRegistry.Find(rdp.ID) == null, TimeSpan.FromSeconds(15)), "the session stayed registered");
            }
            finally
            {
                // Disconnects and unregisters any session still open after a failure, so later
                // tests do not find it.
                ConnectionResultHolder running = SessionRegistry.Find(rdp.ID);
                if (running != null)
                {
                    ((IRDPSession)running.ConnectionResult.Session).Disconnect();
                    SessionRegistry.Remove(rdp.ID);
                }
                AppSettings.Defaults.SandboxedRDPPath = null;
                listener.Stop();
            }
        }

        [Fact]
        public void AnUnknownIdOrATypeWithNoOpenerIsRefused()
        {
            var ssh = new Connection { Name = "box", ConnectionType = ConnectionType.SSH, GroupMain = "Servers", Host = "127.0.0.1" };
            LoadCurrent(ssh);
            var messages = new MessageCollector();
            // Trace listeners are process-wide, so the collector is removed in finally.
            Trace.Listeners.Add(messages);
            try
            {
                var launcher = new ConnectionLauncher();
                // A random GUID matches no entry and is refused with a traced reason.
                Assert.False(launcher.OpenConnection(Guid.NewGuid().ToString(), null, null, null, OpenConnectionMode.Normal));
                Assert.Contains(messages.Lines, line => line.Contains("Connection not found"));

                // Lookup by name and group finds the SSH entry, but opening still fails because
                // SSH has no opener, and no session is registered.
                Assert.False(launcher.OpenConnection(null, "box", "Servers", null, OpenConnectionMode.Normal));
                Assert.Contains(messages.Lines, line => line.Contains("No opener is registered for connections of type SSH"));
                Assert.Null(SessionRegistry.Find(ssh.ID));
            }
            finally
            {
                Trace.Listeners.Remove(messages);
            }
        }

        /// <summary>
        /// Trace may write from other threads, so additions are locked; WriteLine goes through
        /// Write, so both end up as separate entries.
        /// </summary>
        private class MessageCollector : TraceListener
        {
            public readonly List<string> Lines = new List<string>();

            public override void Write(string message)
            {
                lock (this.Lines)
                {
                    this.Lines.Add(message);
                }
            }

            public override void WriteLine(string message)
            {
                this.Write(message);
            }
        }
    }
}

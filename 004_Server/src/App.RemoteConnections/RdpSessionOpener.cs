/*
 * Turns a stored connection into a live sandboxed RDP session. It starts the session, then copies
 * the host, credentials, screen size, redirections and gateway settings onto it, with defaults for
 * empty values, and connects. Once connected, a lost connection removes the entry from
 * SessionRegistry, and the update process is started. Every outcome is an OpenResult that holds
 * either the session or an error text.
 */
using System;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App.RemoteConnections
{
    // Opens an RDP connection in a sandboxed RDP session (the helper process of 005).
    public static class RdpSessionOpener
    {
        private const uint DefaultPort = 3389;

        private const int DefaultWidth = 1024;

        private const int DefaultHeight = 768;

        public static OpenResult Open(Connection connection, OpenConnectionParameter parameter)
        {
            IRDPSession session = new SandboxedRDPSession(AppSettings.Defaults.SandboxedRDPPath);
            if (!session.Launched)
            {
                return new OpenResult(false, null, "The RDP helper did not start.");
            }
            session.Host = HostUtils.ExtractHostName(connection.Host, false);
            // A port of 0 or less falls back to 3389; the check also keeps the uint cast from
            // wrapping a negative value.
            session.Port = connection.Port > 0 ? (uint)connection.Port : DefaultPort;
            session.Username = connection.HostUserName ?? String.Empty;
            session.Password = connection.HostPassword ?? String.Empty;
            session.Domain = connection.HostDomain ?? String.Empty;
            session.Width = connection.RDP.DesktopWidth > 0 ? connection.RDP.DesktopWidth : DefaultWidth;
            session.Height = connection.RDP.DesktopHeight > 0 ? connection.RDP.DesktopHeight : DefaultHeight;
            session.NetworkLevelAuthentication = connection.RDP.NetworkLevelAuthentication;
            session.RedirectClipboard = connection.RDP.RedirectClipboard;
            session.RedirectAllDrives = connection.RDP.RedirectDrives;
            session.RedirectAudio = connection.RDP.RedirectAudio ? 1 : 0;
            // The gateway host is set only for AlwaysUseGatewayServer, but the gateway credentials
            // are copied whatever the usage method.
            session.GatewayHostname = connection.RDP.GatewayUsageMethod == RDPGatewayUsageMethod.AlwaysUseGatewayServer ? connection.RDP.GatewayHostname : null;
            session.GatewayUsername = connection.RDP.GatewayUserName;
            session.GatewayPassword = connection.RDP.GatewayPassword;
            session.GatewayDomain = connection.RDP.GatewayDomain;
            if (!session.Connect())
            {
                session.Disconnect();
                return new OpenResult(false, null, "The RDP session could not connect to " + session.Host + ".");
            }
            // Guid is a value type, so the handler keeps this ID even if the connection object
            // changes later.
            Guid connectionId = connection.ID;
            session.OnConnectionLost = () => SessionRegistry.Remove(connectionId);
            session.StartUpdateProcess();
            return new OpenResult(true, session, null);
        }
    }
}

/*
 * Holds the per-kind settings objects that a Connection owns, plus a few helper types. The
 * Serializable classes are written into the connection's XML through its properties.
 * JumpCommandSettings and EmbeddedDataInfo are XmlIgnore on Connection, and ConnectionOptions is
 * only passed to CopyWithOptions. Values start at their type defaults, except the two RDP flags
 * that the RDPSettings constructor turns on.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ConnectionMetaInformation
    {
        public string OS { get; set; }

        public string Domain { get; set; }

        /// <summary>
        /// Null means no expiration date.
        /// </summary>
        public DateTime? Expiration { get; set; }

        [XmlIgnore]
        public bool IsExpired
        {
            // The comparison uses local time. An Expiration one minute in the past reads as
            // expired, and a null Expiration never does.
            get { return this.Expiration.HasValue && this.Expiration.Value < DateTime.Now; }
        }

        public bool IsJumpHost { get; set; }

        public bool JumpForceNewSession { get; set; }

        public bool JumpNewVpnEachConnection { get; set; }

        public DefaultBoolean AllowMultipleConnections { get; set; }
    }

    [Serializable]
    public class VPNSettings
    {
        public VPNApplication Application { get; set; }

        public VPNMode Mode { get; set; }

        public bool Enabled { get; set; }

        public string ExistingSessionID { get; set; }

        public string ExistingGatewayID { get; set; }

        public string VPNCredentialConnectionID { get; set; }

        public string PrivateVaultSearchString { get; set; }

        public bool AutoClose { get; set; }

        public VPNCloseMode CloseMode { get; set; }

        public string VPNGroupName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Domain { get; set; }
    }

    [Serializable]
    public class JumpSettings
    {
        public JumpType JumpType { get; set; }

        /// <summary>
        /// This is Guid.Empty until it is set.
        /// </summary>
        public Guid ConnectionID { get; set; }
    }

    // what opening through a jump host hands to the host's session; not saved
    public class JumpCommandSettings
    {
        /// <summary>
        /// This is a live object reference, not an identifier. Connection.Copy carries it over and
        /// Connection.Dispose clears it.
        /// </summary>
        public Connection ParentConnection { get; set; }

        public Guid DataSourceID { get; set; }
    }

    [Serializable]
    public class RDPSettings
    {
        /// <summary>
        /// Network Level Authentication and clipboard redirection start on, and every other option
        /// starts at its type default.
        /// </summary>
        public RDPSettings()
        {
            this.NetworkLevelAuthentication = true;
            this.RedirectClipboard = true;
        }

        public bool PingForGateway { get; set; }

        public RDPGatewayProfileUsageMethod GatewayProfileUsageMethod { get; set; }

        public RDPGatewayUsageMethod GatewayUsageMethod { get; set; }

        public string GatewayCredentialConnectionID { get; set; }

        public string GatewayPrivateVaultSearchString { get; set; }

        public string GatewayHostname { get; set; }

        public string GatewayUserName { get; set; }

        public string GatewayPassword { get; set; }

        public string GatewayDomain { get; set; }

        public bool RedirectDirectX { get; set; }

        public bool NetworkLevelAuthentication { get; set; }

        public RDPVideoPlaybackMode VideoPlaybackMode { get; set; }

        public int DesktopWidth { get; set; }

        public int DesktopHeight { get; set; }

        public bool RedirectClipboard { get; set; }

        public bool RedirectDrives { get; set; }

        public bool RedirectAudio { get; set; }
    }

    [Serializable]
    public class ConnectionEvents
    {
        public string AfterConnectionTypingMacro { get; set; }
    }

    [Serializable]
    public class PuttySettings
    {
        public string ProxyCredentialConnectionID { get; set; }

        public string ProxyUserName { get; set; }

        public string ProxyPassword { get; set; }
    }

    [Serializable]
    public class DataEntrySettings
    {
        public string CredentialConnectionID { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Domain { get; set; }
    }

    [Serializable]
    public class DocumentSettings
    {
        public DocumentConnectionType DocumentType { get; set; }

        public DocumentDataMode DocumentDataMode { get; set; }

        /// <summary>
        /// XmlSerializer writes a byte array as base64, so a document's bytes travel inside the
        /// connection's XML.
        /// </summary>
        public byte[] Data { get; set; }

        public string Filename { get; set; }
    }

    [Serializable]
    public class FtpSettings
    {
        public FtpApplication Application { get; set; }
    }

    [Serializable]
    public class LogMeInSettings
    {
        public WebBrowserApplication WebBrowserApplication { get; set; }
    }

    [Serializable]
    public class VNCSettings
    {
        public VNCApplication VNCType { get; set; }

        public VNCEmbeddedType VNCEmbeddedType { get; set; }
    }

    [Serializable]
    public class ToolsSettings
    {
        public bool IntelAMTIsSupported { get; set; }
    }

    [Serializable]
    public class GroupDetailsSettings
    {
        public bool IsVirtual { get; set; }
    }

    /// <summary>
    /// CopyWithOptions treats a null options object like one with every option off.
    /// </summary>
    public class ConnectionOptions
    {
        public bool ResetGroupName { get; set; }
    }

    // a file or data to attach to a connection
    public class EmbeddedDataInfo
    {
        /// <summary>
        /// There is no parameterless constructor, which XmlSerializer needs, and that is why
        /// Connection marks its EmbeddedDataInfo XmlIgnore.
        /// </summary>
        public EmbeddedDataInfo(string path, string subType)
        {
            this.Path = path;
            this.SubType = subType;
        }

        public string Path { get; set; }

        public string SubType { get; set; }

        /// <summary>
        /// The constructor does not set this, so it is null until the caller fills it.
        /// </summary>
        public byte[] Data { get; set; }
    }
}

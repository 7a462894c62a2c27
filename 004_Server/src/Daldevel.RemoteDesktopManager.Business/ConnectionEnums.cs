/*
 * Enumerations used by Connection and its settings classes. XmlSerializer writes enum members by
 * name, so renaming a member changes the stored XML, while the numbers matter only where values
 * are used as integers. Members without an explicit value take 0, 1, 2 and so on in declaration
 * order, so inserting one shifts every member after it.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ConnectionType
    {
        /// <summary>
        /// The numbers are explicit and 6 is not assigned. Undefined (0) is the type of a new
        /// Connection, because the constructor does not set ConnectionType.
        /// </summary>
        Undefined = 0,
        RDPConfigured = 1,
        Group = 2,
        GroupTemplate = 3,
        SSH = 4,
        SshShell = 5,
        FTP = 7,
        SFTP = 8,
        WebBrowser = 9,
        LogMeIn = 10,
        LogMeInIT = 11,
        AmtKvm = 12,
        FileTransfer = 13,
        CloudSpaces = 14,
        PortForwarding = 15,
        QuickConnect = 16,
        AzureVirtualDesktop = 17,
        ConnectionContainer = 18,
        Credential = 19,
        DataEntry = 20,
        Document = 21,
        Contact = 22,
        SessionTool = 23,
    }

    /// <summary>
    /// None (0) is the value of a new Connection, and likewise in OfflineAction below.
    /// </summary>
    public enum IntelligentCacheAction
    {
        None,
        Refresh,
        DisableDataSource,
    }

    public enum OfflineAction
    {
        None,
        Add,
        Update,
        Delete,
    }

    /// <summary>
    /// Default (0) is what AllowMultipleConnections holds in a new ConnectionMetaInformation.
    /// </summary>
    public enum DefaultBoolean
    {
        Default,
        True,
    }

    public enum VPNApplication
    {
        None,
        ExistingSession,
        NCPEntryClient,
        FortiClient,
        FortiClient6,
    }

    public enum VPNMode
    {
        None,
        Module,
    }

    public enum VPNCloseMode
    {
        Default,
    }

    /// <summary>
    /// None (0) is the default for a new JumpSettings, so Connection.IsJump stays false until
    /// JumpType is changed.
    /// </summary>
    public enum JumpType
    {
        None,
        Inherited,
        Existing,
    }

    public enum DomainOverrideType
    {
        None,
        HostAddress,
        MetaInformation,
    }

    public enum UserNameFormat
    {
        Default,
        DomainBackslashUser,
        UserAtDomain,
        UserOnly,
    }

    public enum ConnectionDisplayMode
    {
        None,
        Embedded,
        External,
    }

    public enum RDPGatewayProfileUsageMethod
    {
        Default,
        SpecificProfile,
    }

    public enum RDPGatewayUsageMethod
    {
        Default,
        AlwaysUseGatewayServer,
    }

    /// <summary>
    /// Always is 0, so a new RDPSettings plays video Always, since its constructor leaves this
    /// property unset.
    /// </summary>
    public enum RDPVideoPlaybackMode
    {
        Always,
        Never,
    }

    public enum VNCApplication
    {
        Default,
        ChickenOfTheVNC,
    }

    public enum VNCEmbeddedType
    {
        Default,
        VNCEmbedded11,
    }

    public enum FtpApplication
    {
        Default,
    }

    public enum WebBrowserApplication
    {
        Default,
        Firefox,
    }

    public enum DocumentConnectionType
    {
        Unknown,
        Image,
    }

    public enum DocumentDataMode
    {
        Embedded,
    }

    /// <summary>
    /// Local (0) is the default for an unset field of this type.
    /// </summary>
    public enum CredentialResolveMode
    {
        Local,
        Cached,
        Prompt,
    }

    public enum CredentialRepositoryDestination
    {
        CredentialUserPassword,
        CredentialVPN,
        CredentialRDGateway,
        CredentialDataEntry,
        Putty,
        VPN,
    }

    public enum ConnectionDataSourceDestination
    {
        Auto,
        Local,
    }
}

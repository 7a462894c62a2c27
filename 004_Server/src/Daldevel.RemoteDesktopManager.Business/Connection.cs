/*
 * Models one data source entry: its host, its credentials, its grouping, its links in the tree and
 * one settings object per connection kind. The constructor fills each array and settings property
 * with an empty value, so a new entry can be read without null checks. Copies go through
 * ConnectionSerializer, so only members the XML serializer writes survive the round trip. Copy
 * then puts back the XmlIgnore links it needs: Parent on request, a fresh JumpCommand and
 * EmbeddedDataInfo. GetMergedConnection builds on Copy and walks the Parent chain to fill empty
 * fields, and Dispose clears the references to other connections.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    // An entry of a data source: a session, a group, a credential entry, a document ...
    [Serializable]
    public class Connection : IDisposable
    {
        public Connection()
        {
            this.ID = Guid.NewGuid();
            this.Groups = new string[0];
            this.Children = new Connection[0];
            this.AlternateHostList = new string[0];
            this.DefaultOS = String.Empty;
            this.MetaInformation = new ConnectionMetaInformation();
            this.VPN = new VPNSettings();
            this.Jump = new JumpSettings();
            this.JumpCommand = new JumpCommandSettings();
            this.RDP = new RDPSettings();
            this.Events = new ConnectionEvents();
            this.Putty = new PuttySettings();
            this.DataEntry = new DataEntrySettings();
            this.Document = new DocumentSettings();
            this.Ftp = new FtpSettings();
            this.LogMeIn = new LogMeInSettings();
            this.VNC = new VNCSettings();
            this.Tools = new ToolsSettings();
            this.GroupDetails = new GroupDetailsSettings();
        }

        public Guid ID { get; set; }

        public Guid DataSourceID { get; set; }

        public string Name { get; set; }

        public ConnectionType ConnectionType { get; set; }

        public string ConnectionSubType { get; set; }

        public string GroupMain { get; set; }

        // the groups an entry shows in: its main group first
        public string[] Groups
        {
            get
            {
                // A non-empty stored array wins. Otherwise the result is GroupMain alone:
                // GroupMain "Servers" with nothing stored gives ["Servers"], and a null or empty
                // GroupMain gives an empty array. The serializer reads this getter, so a copy
                // stores the fallback array explicitly.
                if (this.groups != null && this.groups.Length > 0)
                {
                    return this.groups;
                }
                return String.IsNullOrEmpty(this.GroupMain) ? new string[0] : new string[] { this.GroupMain };
            }
            set
            {
                this.groups = value;
            }
        }
        /// <summary>
        /// The getter treats a null array and an empty array the same way.
        /// </summary>
        private string[] groups;

        public int SortPriority { get; set; }

        [XmlIgnore]
        public string NameFormatted
        {
            get { return this.Name; }
        }

        public string Host { get; set; }

        public int Port { get; set; }

        [XmlIgnore]
        public string HostFull
        {
            // The port is appended only when it is positive and a host is set. Host "srv" with
            // Port 3389 gives "srv:3389", Port 0 gives "srv", and a null Host returns null.
            get { return this.Port > 0 && !String.IsNullOrEmpty(this.Host) ? this.Host + ":" + this.Port : this.Host; }
        }

        public string[] AlternateHostList { get; set; }

        public string HostUserName { get; set; }

        public string HostPassword { get; set; }

        public string HostDomain { get; set; }

        public UserNameFormat UserNameFormat { get; set; }

        public bool DomainHostOverride { get; set; }

        public DomainOverrideType DomainOverrideType { get; set; }

        public string CredentialConnectionID { get; set; }

        public string DefaultOS { get; set; }

        public string Status { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreationDateTime { get; set; }

        public string UpdatedBy { get; set; }

        public DateTime UpdateDateTime { get; set; }

        public OfflineAction OfflineAction { get; set; }

        public IntelligentCacheAction IntelligentCacheAction { get; set; }

        public bool SharedTemplate { get; set; }

        public bool SecurityGroupInherited { get; set; }

        public string SecurityGroup { get; set; }

        public bool ExludeFromOpenedSession { get; set; }

        public ConnectionDisplayMode DisplayMode { get; set; }

        public int DisplayMonitor { get; set; }

        public WebBrowserApplication WebBrowserApplication { get; set; }

        public bool OpenEmbedded { get; set; }

        public bool UsesSerialPorts { get; set; }

        public int SubMode { get; set; }

        public bool DesktopComposition { get; set; }

        [XmlIgnore]
        public bool IsJump
        {
            // Any JumpType other than None counts as a jump, Inherited included.
            get { return this.Jump.JumpType != JumpType.None; }
        }

        /// <summary>
        /// This is not serialized, so a clone loses it unless Copy is asked to keep it. The XML
        /// carries the tree downward through Children instead.
        /// </summary>
        [XmlIgnore]
        public Connection Parent { get; set; }

        public Connection[] Children { get; set; }

        [XmlIgnore]
        public EmbeddedDataInfo EmbeddedDataInfo { get; set; }

        public ConnectionMetaInformation MetaInformation { get; set; }

        public VPNSettings VPN { get; set; }

        public JumpSettings Jump { get; set; }

        /// <summary>
        /// This is excluded from the XML, and Copy rebuilds it from this connection's values.
        /// </summary>
        [XmlIgnore]
        public JumpCommandSettings JumpCommand { get; set; }

        public RDPSettings RDP { get; set; }

        public ConnectionEvents Events { get; set; }

        public PuttySettings Putty { get; set; }

        public DataEntrySettings DataEntry { get; set; }

        public DocumentSettings Document { get; set; }

        public FtpSettings Ftp { get; set; }

        public LogMeInSettings LogMeIn { get; set; }

        public VNCSettings VNC { get; set; }

        public ToolsSettings Tools { get; set; }

        public GroupDetailsSettings GroupDetails { get; set; }

        public string GetEffectiveHost()
        {
            return this.Host;
        }

        // the meta information's defaults: an empty field reads as its default
        public void SetDefaultValueMetaData()
        {
            if (this.MetaInformation == null)
            {
                this.MetaInformation = new ConnectionMetaInformation();
            }
            if (this.MetaInformation.OS == null)
            {
                this.MetaInformation.OS = String.Empty;
            }
            if (this.MetaInformation.Domain == null)
            {
                this.MetaInformation.Domain = String.Empty;
            }
        }

        // a deep copy, through the one serialized form of a connection
        public Connection Copy(bool keepId, bool keepParent)
        {
            // The XML includes ID, so the clone starts with the same ID. XmlIgnore members come
            // back as the constructor sets them.
            Connection copy = ConnectionSerializer.Clone(this);
            if (!keepId)
            {
                copy.ID = Guid.NewGuid();
            }
            if (keepParent)
            {
                copy.Parent = this.Parent;
            }
            // A new object is built rather than the original shared, so changing one connection's
            // JumpCommand does not change the other's. Both still point at the same
            // ParentConnection.
            copy.JumpCommand = new JumpCommandSettings { ParentConnection = this.JumpCommand.ParentConnection, DataSourceID = this.JumpCommand.DataSourceID };
            // This is shared by reference because it never went through the XML.
            copy.EmbeddedDataInfo = this.EmbeddedDataInfo;
            return copy;
        }

        public Connection CopyWithOptions(ConnectionOptions options)
        {
            // Both the ID and Parent are kept.
            Connection copy = this.Copy(true, true);
            if (options != null && options.ResetGroupName)
            {
                // GroupMain is cleared, but Groups is filled from this connection's getter. An
                // entry that had only GroupMain "A" therefore keeps ["A"] in Groups.
                copy.GroupMain = null;
                copy.Groups = this.Groups;
            }
            return copy;
        }

        // the connection with what it inherits from its parents filled in: an empty field takes its parent's value
        public Connection GetMergedConnection(Connection parent)
        {
            // The merge works on a copy, so this connection is not changed, and the result keeps
            // its ID and Parent.
            Connection merged = this.Copy(true, true);
            // An explicit parent replaces this.Parent as the start of the walk, and the walk then
            // follows that parent's own Parent chain. The chain must end in null for the loop to
            // stop.
            Connection source = parent ?? this.Parent;
            while (source != null)
            {
                // The nearest ancestor wins, because a field is filled only while it is still
                // empty. Example: an empty Host whose parent's Host is also empty and whose
                // grandparent's Host is "gw" ends as "gw". For Port, only 0 counts as unset.
                if (String.IsNullOrEmpty(merged.Host)) merged.Host = source.Host;
                if (merged.Port == 0) merged.Port = source.Port;
                if (String.IsNullOrEmpty(merged.HostUserName)) merged.HostUserName = source.HostUserName;
                if (String.IsNullOrEmpty(merged.HostPassword)) merged.HostPassword = source.HostPassword;
                if (String.IsNullOrEmpty(merged.HostDomain)) merged.HostDomain = source.HostDomain;
                if (String.IsNullOrEmpty(merged.CredentialConnectionID)) merged.CredentialConnectionID = source.CredentialConnectionID;
                source = source.Parent;
            }
            return merged;
        }

        public void Dispose()
        {
            this.Parent = null;
            // Only the references to other connections are cleared.
            this.JumpCommand.ParentConnection = null;
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// This is initialized inline rather than in the constructor, but it is likewise non-null
        /// after construction.
        /// </summary>
        public WebDavConnectionSettings WebDav { get; set; } = new WebDavConnectionSettings();
    }
}

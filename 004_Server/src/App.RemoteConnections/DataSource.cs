/*
 * Base for every data source. The constructor gives each one a fresh ID, empty security and
 * default settings. Virtual properties describe its category, type and offline mode, with defaults
 * for a local, connection-only source that has offline mode disabled. TryActivateSource calls
 * Connect only while IsConnected is false and keeps the result; Reset clears that flag and Status,
 * and Unlock runs both, setting IsLocked to the opposite of the outcome. Members marked XmlIgnore
 * are runtime state left out of XML serialization, and CopyTo copies only persisted fields. The
 * protected helpers give subclasses one serialized form through ConnectionSerializer.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn;

namespace App.RemoteConnections
{
    // A place that holds connections (a file, a server, a database): the base of every data source.
    [Serializable]
    public abstract class DataSource
    {
        public const string ActiveStatus = "Active";

        public const string MemoryCache = "MemoryCache";

        protected DataSource()
        {
            // A new ID on each construction; setting ID afterwards, as XML deserialization or
            // CopyTo does, replaces it with the stored one.
            this.ID = Guid.NewGuid();
            this.Security = new DataSourceSecurity();
            this.Settings = new DataSourceSettings();
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        [XmlIgnore]
        public string Status { get; set; }

        public bool AlwaysAskForPassword { get; set; }

        [XmlIgnore]
        public SecureString MasterKey { get; set; }

        [XmlIgnore]
        public bool IsDisabled { get; set; }

        [XmlIgnore]
        public bool UserCancelled { get; set; }

        [XmlIgnore]
        public bool IsConnected { get; set; }

        public bool IsRefreshSuspended { get; set; }

        public int AutoRefreshInterval { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public DataSourceSettings Settings { get; set; }

        [XmlIgnore]
        public DataSourceSecurity Security { get; set; }

        [XmlIgnore]
        public AttachmentRepositoryBase Attachment { get; set; }

        public virtual string TypeName
        {
            get { return this.GetType().Name; }
        }

        public virtual DataSourceCategory DataSourceCategory
        {
            get { return DataSourceCategory.Local; }
        }

        public virtual DataSourceCategoryDetail DataSourceCategoryDetail
        {
            get { return DataSourceCategoryDetail.None; }
        }

        public virtual DataSourceType DataSourceType
        {
            get { return DataSourceType.Unknown; }
        }

        public virtual DataSourceUsage DataSourceUsage
        {
            get { return DataSourceUsage.Connections; }
        }

        public virtual OfflineMode OfflineMode
        {
            get { return OfflineMode.Disabled; }
        }

        public virtual ParsedImage DashboardImageLarge
        {
            get { return null; }
        }

        public virtual ParsedImage ImageLarge
        {
            get { return null; }
        }

        public virtual ParsedImage ImageSmall
        {
            get { return null; }
        }

        [XmlIgnore]
        public virtual int DatabaseVersion { get; set; }

        public virtual bool IsUpgradeRequired
        {
            get { return false; }
        }

        public virtual bool IsAdvancedDataSource
        {
            get { return false; }
        }

        public virtual bool SupportIntelligentCaching
        {
            get { return false; }
        }

        public virtual bool IsAutoRefreshSupported
        {
            // Zero or a negative interval means no automatic refresh.
            get { return this.AutoRefreshInterval > 0; }
        }

        public bool IsFile
        {
            get { return this.DataSourceCategory == DataSourceCategory.File; }
        }

        public bool IsOfflineMode
        {
            // Needs both the type's own offline support and the app-wide switch; the base Disabled
            // mode keeps this false whatever the switch says.
            get { return this.OfflineMode != OfflineMode.Disabled && LocalDataSource.IsOfflineMode; }
        }

        public bool IsExpired
        {
            // Compared with local DateTime.Now: a date of yesterday gives true, and with no date
            // the source never expires.
            get { return this.ExpirationDate.HasValue && this.ExpirationDate.Value < DateTime.Now; }
        }

        public virtual bool Connect()
        {
            return true;
        }

        // activates the data source: connects it once
        public virtual bool TryActivateSource()
        {
            if (!this.IsConnected)
            {
                // A failed Connect leaves IsConnected false, so the next call tries again; after a
                // success, Connect is not called again until Reset.
                this.IsConnected = this.Connect();
            }
            return this.IsConnected;
        }

        public virtual bool CheckAccess()
        {
            return this.IsConnected;
        }

        public virtual bool IsSourceReachable()
        {
            return this.IsConnected;
        }

        public virtual Connection[] GetConnections()
        {
            return new Connection[0];
        }

        public virtual bool? SaveConnection(Connection connection)
        {
            return false;
        }

        public virtual bool DeleteConnection(Connection connection)
        {
            return false;
        }

        public virtual void ImportConnections(Connection[] connections)
        {
            foreach (Connection connection in connections)
            {
                // The result of each SaveConnection is ignored, so one failed save does not stop
                // the rest.
                this.SaveConnection(connection);
            }
        }

        public virtual bool IsSessionContainerEmtpy(string container)
        {
            // The container name is not read; the answer comes from the shared ConnectionHelpers
            // item count.
            return ConnectionHelpers.ItemCount == 0;
        }

        public virtual Connection[] GetDataConnectionsSecurityGroupDirectoryView()
        {
            return new Connection[0];
        }

        public virtual void UpdateSettings(DataSourceSettings settings)
        {
            // Takes the given object itself, not a copy.
            this.Settings = settings;
        }

        // forgets the connected state: the next activation connects again
        public virtual void Reset()
        {
            this.IsConnected = false;
            this.Status = null;
        }

        public virtual void CopyTo(DataSource target)
        {
            // The target takes the same ID and so the same identity; DataSourceManager.Save would
            // then replace one with the other.
            target.ID = this.ID;
            target.Name = this.Name;
            target.AlwaysAskForPassword = this.AlwaysAskForPassword;
            target.IsRefreshSuspended = this.IsRefreshSuspended;
            target.AutoRefreshInterval = this.AutoRefreshInterval;
            target.ExpirationDate = this.ExpirationDate;
            // Settings is assigned by reference, so both data sources share one settings object;
            // runtime state such as the connected flag, master key and security is not copied.
            target.Settings = this.Settings;
        }

        // the one plain form of a data source's connections, the same for every data source
        protected string SerializeConnections(Connection[] connections)
        {
            return ConnectionSerializer.Serialize(connections);
        }

        protected Connection[] DeserializeConnections(string content)
        {
            return ConnectionSerializer.Deserialize(content);
        }

        public override string ToString()
        {
            return this.Name;
        }

        [XmlIgnore]
        public bool IsLocked { get; set; }

        public string VersionStamp { get; set; }

        // connects the data source again (asking for its password where it asks); unlocked when it connects
        public virtual bool Unlock()
        {
            // Resetting first makes TryActivateSource call Connect again even when the source was
            // already connected.
            this.Reset();
            this.IsLocked = !this.TryActivateSource();
            return !this.IsLocked;
        }
    }

    // A data source that works through another channel (a web service, a WebDAV server).
    [Serializable]
    public abstract class DataSourceProxyBase : DataSource
    {
    }

    public class DataSourceSecurity
    {
        public SecurityOverride[] GetOverrides()
        {
            return new SecurityOverride[0];
        }
    }
}

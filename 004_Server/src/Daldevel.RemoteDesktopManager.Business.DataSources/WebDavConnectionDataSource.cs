/*
 * Stores the whole connection list as one serialized file on a WebDAV server, through a
 * WebDavHelper. Connect must run first, because it hands the directory, file name and credentials
 * to the helper. Each change re-reads the list, edits it in memory, serializes it, encodes it as
 * UTF-8 and uploads the whole file again. The last list read successfully is cached in a field and
 * returned whenever a later download fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using ImageResources = App.RemoteConnections.ImageResources;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    [XmlSerializerAssembly("Services.XmlSerializers")]
    public class WebDavConnectionDataSource : App.RemoteConnections.DataSourceProxyBase
    {
        private readonly WebDavHelper webDavHelper = new WebDavHelper();
        private WebDavConnectionDataSource webDavConnectionDataSource;

        /// <summary>
        /// Cache of the last successfully downloaded list; it stays null until the first download
        /// succeeds.
        /// </summary>
        private Connection[] connections;
        public override OfflineMode OfflineMode
        {
            get { return OfflineMode.Disabled; }
        }

        public override App.RemoteConnections.ParsedImage DashboardImageLarge
        {
            get { return App.RemoteConnections.ImageParser.Parse(ImageResources.SessionWebDavLarge); }
        }


        /// <summary>
        /// This value is excluded from XML serialization and always reads 0; assignments are
        /// ignored.
        /// </summary>
        [XmlIgnore]
        public override int DatabaseVersion
        {
            get { return 0; }
            set { }
        }

        public override DataSourceCategory DataSourceCategory
        {
            get { return DataSourceCategory.Network; }
        }

        public override DataSourceCategoryDetail DataSourceCategoryDetail
        {
            get { return DataSourceCategoryDetail.None; }
        }

        public override DataSourceType DataSourceType
        {
            get { return DataSourceType.WebDav; }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get { return DataSourceUsage.Connections; }
        }

        public string Directory { get; set; }

        /// <summary>
        /// Computed on every read from the current user's Desktop folder and never stored.
        /// </summary>
        public string DownloadPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Desktop); }
        }

        public string FileName { get; set; }
        public string Host { get; set; }
        public override App.RemoteConnections.ParsedImage ImageLarge
        {
            get { return App.RemoteConnections.ImageParser.Parse(ImageResources.SessionWebDavLarge); }
        }

        public override App.RemoteConnections.ParsedImage ImageSmall
        {
            get { return App.RemoteConnections.ImageParser.Parse(ImageResources.SessionWebDavSmall); }
        }

        public override bool IsUpgradeRequired
        {
            get { return false; }
        }

        public string KeyName { get; set; }

        public string Password { get; set; }

        public int Port { get; set; }

        public override string TypeName
        {
            get { return App.RemoteConnections.LocalizedStrings.GetString(605621); }
        }

        public string Username { get; set; }

        public override void CopyTo(App.RemoteConnections.DataSource target)
        {
            base.CopyTo(target);

            webDavConnectionDataSource = target as WebDavConnectionDataSource;
            if (webDavConnectionDataSource == null) return;
            webDavConnectionDataSource.Name = Name;
            webDavConnectionDataSource.Host = Host;
            webDavConnectionDataSource.Username = Username;
            webDavConnectionDataSource.Port = Port;
            webDavConnectionDataSource.Password = Password;
            // The copy's MasterKey is rebuilt from the plain Password through
            // StringUtils.ToSecureString, so the two match on the target.
            webDavConnectionDataSource.MasterKey = StringUtils.ToSecureString(Password);
            webDavConnectionDataSource.Directory = Directory;
            webDavConnectionDataSource.FileName = FileName;
            webDavConnectionDataSource.AlwaysAskForPassword = AlwaysAskForPassword;
        }

        /// <summary>
        /// Collects the indexes of the entries whose ID matches, removes them, and uploads the
        /// rewritten list. Returns false when no list could be obtained or when the upload fails.
        /// </summary>
        public override bool DeleteConnection(Connection connection)
        {
            connections = GetConnections();
            if (connections == null) return false;
            var indexes = new List<int>();
            var connectionList = connections.ToList();
            foreach (var existing in connectionList)
            {
                if (connection.ID == existing.ID) indexes.Add(connectionList.IndexOf(existing));
            }

            foreach (var index in indexes) connectionList.RemoveAt(index);
            var serialized = SerializeConnections(connectionList.ToArray());
            var data = Encoding.UTF8.GetBytes(serialized);
            if (webDavHelper.SaveConnection(data)) return true;
            return false;
        }

        /// <summary>
        /// If the download fails, this falls back to the list cached by an earlier call, which may
        /// be null.
        /// </summary>
        public override Connection[] GetConnections()
        {
            if (webDavHelper.GetConnections())
            {
                var content = Encoding.UTF8.GetString(webDavHelper.DownloadedItem);
                connections = DeserializeConnections(content);
            }

            return connections;
        }

        /// <summary>
        /// Returns only true or false, never null. False covers both a missing list and a failed
        /// upload.
        /// </summary>
        public override bool? SaveConnection(Connection connection)
        {
            connections = GetConnections();
            if (connections == null) return false;
            var connectionList = connections.ToList();
            // A null connection skips the edit, so the current list is simply uploaded again.
            if (connection != null) UpdateConnectionList(connectionList, connection);
            var serialized = SerializeConnections(connectionList.ToArray());
            var data = Encoding.UTF8.GetBytes(serialized);
            if (webDavHelper.SaveConnection(data)) return true;
            return false;
        }

        /// <summary>
        /// Moves the saved connection to the end of the list, replacing the stored copy that has
        /// its ID. Example: with [A(id 1), B(id 2)] and an edited B' of id 2, the scan finds index
        /// 1, removes B and appends B', giving [A, B'].
        /// </summary>
        private void UpdateConnectionList(List<Connection> connectionList, Connection connection)
        {
            var containerIndex = -1;
            var connectionIndex = -1;
            // First removes an entry equal to the incoming object by Equals, before the two
            // ID-based scans.
            connectionList.Remove(connection);
            // For containers, a matching container entry is removed before the general ID scan.
            if (connection.ConnectionType == ConnectionType.ConnectionContainer)
            {
                foreach (var container in connectionList)
                {
                    if (container.ConnectionType == ConnectionType.ConnectionContainer && container.ID == connection.ID) containerIndex = connectionList.IndexOf(container);
                }
            }

            if (containerIndex != -1) connectionList.RemoveAt(containerIndex);
            foreach (var existing in connectionList)
            {
                if (existing.ID == connection.ID) connectionIndex = connectionList.IndexOf(existing);
            }

            if (connectionIndex != -1) connectionList.RemoveAt(connectionIndex);
            connectionList.Add(connection);
        }

        /// <summary>
        /// Success means only CompletionCode.Success from the helper; any other code returns false.
        /// </summary>
        public override bool Connect()
        {
            webDavHelper.DirectoryName = Directory;
            // A null file name is passed to the helper as an empty string.
            webDavHelper.FileName = FileName ?? string.Empty;
            SecureString securePassword;
            // When asking each time, the typed password overwrites Password, so later CopyTo calls
            // copy it too.
            if (AlwaysAskForPassword)
            {
                string enteredPassword = App.RemoteConnections.AppContext.UserNotifier.PromptForPassword(App.RemoteConnections.LocalizedStrings.GetString(69220), null);
                Password = enteredPassword;
                securePassword = StringUtils.ToSecureString(Password);
            }
            else
                securePassword = StringUtils.ToSecureString(Password);
            // MasterKey always ends up as the secure form of the password just used.
            MasterKey = securePassword;
            var info = webDavHelper.Connect(Host, Port, Username, securePassword);
            if (info == DaldevelProtocols.CompletionCode.Success) return true;
            return false;
        }
    }
}

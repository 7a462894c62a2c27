/*
 * Reads and writes one whole file on a WebDAV server through an IDaldevelProtocolsClient. Connect
 * must run first, because it creates the client that GetConnections and SaveConnection both call.
 * FilePath is built on DirectoryPath, so the download, the directory walk and the upload all
 * address the same normalized location. GetConnections leaves its bytes in DownloadedItem, and
 * SaveConnection creates each missing directory level before it uploads.
 */
using System.IO;
using System.Security;
using DaldevelProtocols;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    // The file of a WebDAV data source on its server: DirectoryName/FileName, read and written whole.
    public class WebDavHelper
    {
        private IDaldevelProtocolsClient client;

        public string DirectoryName { get; set; }

        public string FileName { get; set; }

        public byte[] DownloadedItem { get; private set; }

        private string FilePath
        {
            // Example: DirectoryName "a/b/" and FileName "/x.xml" give "/a/b/x.xml". A null
            // FileName gives only the directory path.
            get { return DirectoryPath + (FileName ?? string.Empty).Trim('/'); }
        }

        private string DirectoryPath
        {
            get
            {
                var directory = (DirectoryName ?? string.Empty).Trim('/');
                // A null or empty DirectoryName gives the root "/". Otherwise only the outer
                // slashes are trimmed before the name is wrapped, so "/docs/" becomes "/docs/" and
                // inner slashes stay.
                return directory.Length == 0 ? "/" : "/" + directory + "/";
            }
        }

        public CompletionCode Connect(string host, int port, string username, SecureString password)
        {
            // Each call replaces the previous client, and its completion code is returned
            // unchanged.
            client = new WebDavClient { Host = host, Port = port, User = username, Password = password };
            return client.Connect();
        }

        // downloads the file into DownloadedItem; a file not there yet holds no connections
        public bool GetConnections()
        {
            using (var stream = new MemoryStream())
            {
                var result = client.Download(FilePath, stream);
                if (result == CompletionCode.NotFound)
                {
                    DownloadedItem = new byte[0];
                    return true;
                }

                // On any other failure DownloadedItem keeps whatever it held before.
                if (result != CompletionCode.Success) return false;
                DownloadedItem = stream.ToArray();
                return true;
            }
        }

        // uploads the file, creating its directories that are missing
        public bool SaveConnection(byte[] data)
        {
            var path = "/";
            // The levels are checked from the root down, because under the WebDAV standard a
            // collection can only be created inside an existing parent. For example, "/a/b/"
            // checks "/a/" and then "/a/b/".
            foreach (var name in DirectoryPath.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                path += name + "/";
                var exists = client.Exists(path);
                // A missing level is created. A failed check or a failed creation returns false
                // before anything is uploaded.
                if (exists == CompletionCode.NotFound) exists = client.CreateDirectory(path);
                if (exists != CompletionCode.Success) return false;
            }

            using (var stream = new MemoryStream(data))
            {
                return client.Upload(FilePath, stream) == CompletionCode.Success;
            }
        }
    }
}

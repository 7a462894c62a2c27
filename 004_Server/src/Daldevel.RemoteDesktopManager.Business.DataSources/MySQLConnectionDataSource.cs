using App.RemoteConnections;

namespace Daldevel.RemoteDesktopManager.Business.DataSources {
    // A data source kept in a MySQL (or MariaDB) database: where the server is and how to log on to it.
    public class MySQLConnectionDataSource : DataSource {
        public MySQLConnectionDataSource() {
            // The server's usual port, so a new source needs only a host unless its server listens
            // elsewhere.
            this.Port = 3306;
            // Attachments go through this data source's own data access.
            this.Attachment = new AttachmentRepository { Parent = new DataAccess(this) };
        }
        public string Host { get; set; }
        public int Port { get; set; }
        public string Database { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}

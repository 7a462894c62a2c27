using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace App.RemoteConnections
{
    public static class AttachmentService
    {
        // the private attachment of a connection of the current data source that holds this kind of embedded data
        public static AttachmentItem GetAttachmentByFilename(string connectionId, string subType)
        {
            DataSource dataSource = DataSourceManager.Current2;
            Connection connection = ConnectionHelpers.FindConnectionById(connectionId);
            if (dataSource == null || dataSource.Attachment == null || connection == null)
            {
                return null;
            }
            return dataSource.Attachment.GetAttachments(connection)
                .FirstOrDefault(a => a.IsPrivate && String.Equals(a.PrivateSubType ?? String.Empty, subType ?? String.Empty, StringComparison.OrdinalIgnoreCase));
        }
    }
}

using Daldevel.RemoteDesktopManager.Business;

namespace App.RemoteConnections
{
    public static class AttachmentService
    {
        // the attachment that holds this kind of embedded data for a connection of the current data source
        public static AttachmentItem GetAttachmentByFilename(string connectionId, string subType)
        {
            // Gives null when there is no current data source, it has no attachment repository, or
            // the connection id is not found.
            DataSource dataSource = DataSourceManager.Current;
            Connection connection = ConnectionHelpers.FindConnectionById(connectionId);
            if (dataSource == null || dataSource.Attachment == null || connection == null)
            {
                return null;
            }
            return dataSource.Attachment.GetFirstAttachment(connection, subType);
        }
    }
}

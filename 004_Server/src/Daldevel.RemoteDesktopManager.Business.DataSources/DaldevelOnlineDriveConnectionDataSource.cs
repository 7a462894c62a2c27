namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    // A data source kept on the maker's online drive.
    public class DaldevelOnlineDriveConnectionDataSource : App.RemoteConnections.DataSource
    {
    }
}

/*
 * Exposes the base online drive data source in this namespace unchanged.
 */
namespace App.RemoteConnections
{
    public class OnlineDriveDataSource : Daldevel.RemoteDesktopManager.Business.DataSources.DaldevelOnlineDriveConnectionDataSource
    {
    }
}

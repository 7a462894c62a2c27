/*
 * Enumerations that classify a data source. The first member of each is 0, so it is the value of
 * an unset field.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DataSourceCategory
    {
        Local,
        File,
        Network,
    }

    public enum DataSourceCategoryDetail
    {
        None,
    }

    public enum DataSourceType
    {
        Unknown,
        WebDav,
    }

    public enum DataSourceUsage
    {
        Connections,
    }

    public enum OfflineMode
    {
        Disabled,
        ReadWrite,
    }
}

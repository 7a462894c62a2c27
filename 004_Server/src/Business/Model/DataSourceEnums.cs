namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DataSourceCategory
    {
        Local,
        File,
        Network,
        Database,
        Online,
    }

    public enum DataSourceCategoryDetail
    {
        None,
        Xml,
        Sql,
    }

    public enum DataSourceType
    {
        Unknown,
        Xml,
        WebDav,
        MySQL,
        Online,
        OnlineDrive,
        WebProxy,
    }

    public enum DataSourceUsage
    {
        Connections,
        Credentials,
    }

    public enum OfflineMode
    {
        Disabled,
        ReadOnly,
        ReadWrite,
    }
}

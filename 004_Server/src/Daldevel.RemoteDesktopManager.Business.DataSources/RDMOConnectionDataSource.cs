namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Members number 0, 1, 2 by their order. Reordering them changes what any stored number reads
    /// as.
    /// </summary>
    public enum RDMOSubscriptionType
    {
        Free,
        Professional,
        Enterprise,
    }

    // An online data source, with the subscription of its account.
    public class RDMOConnectionDataSource : App.RemoteConnections.DataSource
    {
        public RDMOSubscriptionType SubscriptionType { get; set; }
    }
}

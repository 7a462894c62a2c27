using Tests.WebDav;
using Xunit;

namespace Tests.Connections
{
    // ConnectionHelpers keeps the current data source's state: its tests run one at a time, with a WebDAV server.
    [CollectionDefinition("ConnectionHelpers")]
    public class ConnectionsCollection : ICollectionFixture<WebDavServer>
    {
    }
}

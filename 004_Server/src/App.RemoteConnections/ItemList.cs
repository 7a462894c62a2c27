using System.Collections.Generic;

namespace App.RemoteConnections
{
    // A list of business items.
    public class ItemList<T> : List<T>
    {
    }
}

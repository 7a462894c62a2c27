/*
 * Converts Connection arrays to and from XML with a root element named Connections, and clones a
 * single connection by a round trip through that XML. One XmlSerializer is built in a static field
 * and reused by every call.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    // The one plain form of connections (XML), used by every data source and for copies.
    public static class ConnectionSerializer
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(Connection[]), new XmlRootAttribute("Connections"));

        public static string Serialize(Connection[] connections)
        {
            using (StringWriter writer = new StringWriter())
            {
                // A null array is written as an empty Connections element, which Deserialize reads
                // back as an empty array.
                serializer.Serialize(writer, connections ?? new Connection[0]);
                return writer.ToString();
            }
        }

        public static Connection[] Deserialize(string content)
        {
            // Empty or whitespace-only text gives an empty array instead of a parse error.
            if (String.IsNullOrWhiteSpace(content))
            {
                return new Connection[0];
            }
            using (StringReader reader = new StringReader(content))
            {
                return (Connection[])serializer.Deserialize(reader);
            }
        }

        public static Connection Clone(Connection connection)
        {
            // The connection is wrapped in a one-element array because the serializer handles only
            // Connection[].
            return Deserialize(Serialize(new Connection[] { connection }))[0];
        }
    }
}

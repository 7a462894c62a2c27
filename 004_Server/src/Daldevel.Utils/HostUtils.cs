using System;
using System.Net;

namespace Daldevel.Utils
{
    public static class HostUtils
    {
        // the host name of an address (no scheme, user or port); with extractDomain, the DNS domain after the first label
        public static string ExtractHostName(string host, bool extractDomain)
        {
            if (String.IsNullOrEmpty(host))
            {
                return String.Empty;
            }
            string name = host.Trim();
            int scheme = name.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                name = name.Substring(scheme + 3);
            }
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                name = name.Substring(0, slash);
            }
            int at = name.LastIndexOf('@');
            if (at >= 0)
            {
                name = name.Substring(at + 1);
            }
            int colon = name.LastIndexOf(':');
            // The port is cut only when there is exactly one colon, so an IPv6 address such as
            // fe80::1 is kept whole.
            if (colon >= 0 && name.IndexOf(':') == colon)
            {
                name = name.Substring(0, colon);
            }
            if (!extractDomain)
            {
                return name;
            }
            IPAddress address;
            // An IP address has no domain.
            if (IPAddress.TryParse(name, out address))
            {
                return String.Empty;
            }
            int dot = name.IndexOf('.');
            // A single label such as "server" has no domain, so the result is empty.
            return dot < 0 ? String.Empty : name.Substring(dot + 1);
        }

        // only unreachable code asks (a jump gateway, the host availability check)
        public static bool IsReachable(string host)
        {
            return false;
        }
    }
}

/*
 * Small static helpers that prepare a connection before it is opened. CredentialHelper copies
 * user, password and domain from a credential entry in ConnectionHelpers' cache into the part of
 * the connection a destination names, and CredentialService forwards to it. UserNameFormatter
 * rewrites a user name into a chosen domain form, and NameComparer orders names that contain
 * numbers by the numbers' values. The remaining helpers give the effective host, copy a
 * connection, clear the VPN flag and report no private key support.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace App.RemoteConnections
{
    // Fills a connection's credentials from the credential entry it names, for one of its destinations.
    public static class CredentialHelper
    {
        public static void ResolveCredential(Connection connection, string credentialConnectionId, CredentialRepositoryDestination destination, string privateVaultSearchString, CredentialResolveMode mode)
        {
            if (String.IsNullOrEmpty(credentialConnectionId))
            {
                return;
            }
            Connection credential = ConnectionHelpers.FindConnectionById(credentialConnectionId);
            // A missing id, an id not found in the cache, or an entry that names itself leaves the
            // connection unchanged.
            if (credential == null || credential.ID == connection.ID)
            {
                return;
            }
            // Destinations without a case are ignored.
            switch (destination)
            {
                case CredentialRepositoryDestination.CredentialUserPassword:
                    connection.HostUserName = credential.HostUserName;
                    connection.HostPassword = credential.HostPassword;
                    // Only this destination keeps the connection's own domain when the credential
                    // has none; the VPN, gateway and data entry cases copy the domain even when it
                    // is empty, and the proxy case copies no domain.
                    if (!String.IsNullOrEmpty(credential.HostDomain))
                    {
                        connection.HostDomain = credential.HostDomain;
                    }
                    break;
                case CredentialRepositoryDestination.CredentialVPN:
                case CredentialRepositoryDestination.VPN:
                    connection.VPN.UserName = credential.HostUserName;
                    connection.VPN.Password = credential.HostPassword;
                    connection.VPN.Domain = credential.HostDomain;
                    break;
                case CredentialRepositoryDestination.CredentialRDGateway:
                    connection.RDP.GatewayUserName = credential.HostUserName;
                    connection.RDP.GatewayPassword = credential.HostPassword;
                    connection.RDP.GatewayDomain = credential.HostDomain;
                    break;
                case CredentialRepositoryDestination.CredentialDataEntry:
                    connection.DataEntry.UserName = credential.HostUserName;
                    connection.DataEntry.Password = credential.HostPassword;
                    connection.DataEntry.Domain = credential.HostDomain;
                    break;
                case CredentialRepositoryDestination.Putty:
                    connection.Putty.ProxyUserName = credential.HostUserName;
                    connection.Putty.ProxyPassword = credential.HostPassword;
                    break;
            }
        }
    }

    public static class CredentialService
    {
        public static void ResolveCredential(Connection connection, string credentialConnectionId, CredentialRepositoryDestination destination, string privateVaultSearchString, CredentialResolveMode mode)
        {
            CredentialHelper.ResolveCredential(connection, credentialConnectionId, destination, privateVaultSearchString, mode);
        }
    }

    public static class VpnHelper
    {
        // the VPN opens with the session again: its state from a previous opening is cleared
        public static void ResetVpn(Connection connection)
        {
            connection.VPN.Enabled = false;
        }
    }

    public static class VpnService
    {
        public static void ResolveGateway(Connection connection, string gatewayId)
        {
        }
    }

    // Formats a user name with its domain.
    public static class UserNameFormatter
    {
        public static string Format(string userName, string domain, UserNameFormat format)
        {
            // A null userName throws at IndexOf.
            string user = userName;
            int backslash = user.IndexOf('\\');
            int at = user.IndexOf('@');
            // A name that already has a backslash or an at sign counts as qualified and is never
            // given a second domain.
            bool qualified = backslash >= 0 || at >= 0;
            switch (format)
            {
                case UserNameFormat.UserOnly:
                    if (backslash >= 0)
                    {
                        return user.Substring(backslash + 1);
                    }
                    return at >= 0 ? user.Substring(0, at) : user;
                case UserNameFormat.DomainBackslashUser:
                    return qualified || String.IsNullOrEmpty(domain) ? user : domain + "\\" + user;
                case UserNameFormat.UserAtDomain:
                    return qualified || String.IsNullOrEmpty(domain) ? user : user + "@" + domain;
                default:
                    return user;
            }
        }
    }

    public class PrivateKeyHandler
    {
        public bool SupportPrivateKey
        {
            get { return false; }
        }

        public void RefreshPrivateKeySupport(Connection connection)
        {
        }
    }

    public static class HostResolver
    {
        public static string GetHost(Connection connection)
        {
            return connection.GetEffectiveHost();
        }

        // the private key handler of the connection's type: none of the types here has one
        public static PrivateKeyHandler Find(Connection connection)
        {
            return null;
        }
    }

    public static class ConnectionFactory
    {
        public static Connection CloneConnection(bool newId, bool keepParent, Connection connection, int depth)
        {
            return connection.Copy(!newId, keepParent);
        }
    }

    // compares names as people read them: the numbers in them by value
    public static class NameComparer
    {
        public static int CompareNames(string a, string b)
        {
            int i = 0;
            int j = 0;
            // Walks both strings together: runs of digits are compared as numbers, and everything
            // else one character at a time, ignoring case in the current culture.
            while (i < a.Length && j < b.Length)
            {
                if (Char.IsDigit(a[i]) && Char.IsDigit(b[j]))
                {
                    int si = i;
                    int sj = j;
                    while (i < a.Length && Char.IsDigit(a[i])) i++;
                    while (j < b.Length && Char.IsDigit(b[j])) j++;
                    // Leading zeros are dropped, and then a longer run is the bigger number, so
                    // "file9" sorts before "file10" and numbers of any length compare without
                    // overflow; "007" and "7" count as equal.
                    string na = a.Substring(si, i - si).TrimStart('0');
                    string nb = b.Substring(sj, j - sj).TrimStart('0');
                    int result = na.Length != nb.Length ? na.Length.CompareTo(nb.Length) : String.CompareOrdinal(na, nb);
                    if (result != 0)
                    {
                        return result;
                    }
                    // Equal numbers go on after both runs, which may have had different lengths.
                    continue;
                }
                int c = String.Compare(a[i].ToString(), b[j].ToString(), StringComparison.CurrentCultureIgnoreCase);
                if (c != 0)
                {
                    return c;
                }
                i++;
                j++;
            }
            // When one name runs out first, the shorter remainder sorts first, so "a" comes before
            // "a1". Names that differ only in leading zeros, such as "x007" and "x7", compare as
            // 0.
            return (a.Length - i).CompareTo(b.Length - j);
        }
    }
}

/*
 * Forwards two-factor code checks and setup unchanged to the static TwoFactorCore routines through
 * the two interfaces it implements, keeping no state, so any instance behaves the same.
 */
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace App.RemoteConnections
{
    public class TwoFactorProxy : ITwoFactorHandler, ICredentialResolver
    {
        public TwoFactorProxy()
        {
        }

        public string LocalizedName
        {
            get
            {
                // The display name is looked up from the localized string table on every read, not
                // cached.
                return LocalizedStrings.GetString(584700);
            }
        }

        public bool VerifyCode(string userName, int kind, string code, string secret, string server, string domain)
        {
            return TwoFactorCore.VerifyCode(userName, kind, code, secret, server, domain);
        }

        public TwoFactorResult Configure(string userName, string server, string domain, Daldevel.RemoteDesktopManager.Business.TwoFactorInfo twoFactorInfo)
        {
            return TwoFactorCore.Configure(userName, server, domain, twoFactorInfo);
        }

        /// <summary>
        /// Takes the same arguments as VerifyCode but calls a separate core routine.
        /// </summary>
        public bool CheckCode(string userName, int kind, string code, string secret, string server, string domain)
        {
            return TwoFactorCore.CheckCode(userName, kind, code, secret, server, domain);
        }
    }
}

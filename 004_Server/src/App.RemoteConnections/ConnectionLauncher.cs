/*
 * Offers a connection provider whose open request passes every argument unchanged to
 * ConnectionService and returns its result, with display text taken from the localized string
 * table.
 */
using Daldevel.RemoteDesktopManager;

namespace App.RemoteConnections {
    public class ConnectionLauncher : IConnectionProvider, ICredentialResolver {
        public ConnectionLauncher() {
        }
        public string ResourceText {
            get {
                return LocalizedStrings.GetString (566269);
            }
        }
        /// <summary>
        /// The result is whatever ConnectionService.OpenConnection reports, with no checks or
        /// defaults added here.
        /// </summary>
        public bool OpenConnection (string connectionId, string connectionName, string groupName, string arguments, OpenConnectionMode mode) {
            return ConnectionService.OpenConnection (connectionId, connectionName, groupName, arguments, mode);
        }
    }
}

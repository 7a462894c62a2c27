/*
 * Routes authentication queries through a helper process that is started on demand and reached
 * over a loopback TCP socket. AuthenticationGate keeps one shared AuthHelperClient and replaces it
 * whenever it is missing or marked failed. It then forwards each call to that client's AuthProxy
 * and packs the out values into an AuthResult. AuthHelperClient.Start opens a listener on a free
 * port, launches the helper with that port and this process's id, and waits up to five seconds for
 * it to connect back. If the helper exits later, the exit handler flags failure, so the next query
 * starts a fresh helper.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace App.RemoteConnections
{
    public static class AuthenticationGate
    {
        private static AuthHelperClient helper;

        public static AuthResult CanEvaluatePolicy(bool useBiometrics)
        {
            // A helper that cannot be started yields a failed result without details instead of an
            // exception.
            if (!EnsureHelper())
                return new AuthResult(false, false, 0, string.Empty, string.Empty);

            bool hasDetails; int code; string message; string reason;
            bool succeeded = helper.Proxy.CanEvaluatePolicy(useBiometrics, out hasDetails, out code, out message, out reason);
            return new AuthResult(succeeded, hasDetails, code, message, reason);
        }

        public static AuthResult EvaluatePolicy(bool useBiometrics, string localizedReason, string fallbackTitle = null)
        {
            if (!EnsureHelper())
                return new AuthResult(false, false, 0, string.Empty, string.Empty);

            bool hasDetails; int code; string message; string reason;
            bool succeeded = helper.Proxy.EvaluatePolicy(useBiometrics, localizedReason, fallbackTitle, out hasDetails, out code, out message, out reason);
            return new AuthResult(succeeded, hasDetails, code, message, reason);
        }

        /// <summary>
        /// Returns true when a usable helper exists. A failed Start leaves helper null, so the next
        /// call tries again.
        /// </summary>
        private static bool EnsureHelper()
        {
            if (helper == null || helper.HasFailed)
            {
                helper = new AuthHelperClient();
                if (!helper.Start())
                {
                    helper = null;
                    return false;
                }
            }

            return true;
        }
    }

    public class AuthHelperClient : MonoMac.Foundation.NSObject
    {
        private readonly string helperPath;
        private readonly AutoResetEvent acceptedEvent = new AutoResetEvent(false);
        private bool connected;
        private Process helperProcess;
        private bool hasFailed;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AuthProxy proxy;

        public AuthHelperClient()
        {
            helperPath = Path.Combine(MonoMac.Foundation.NSBundle.MainBundle.BundlePath, LocalizedStrings.GetString(605583), LocalizedStrings.GetString(605600), HelperName);
            Proxy = new AuthProxy();
        }

        public bool HasFailed
        {
            get { return hasFailed; }
        }

        public AuthProxy Proxy
        {
            get { return proxy; }
            private set { proxy = value; }
        }

        private string HelperName
        {
            get
            {
                return AppContext.Settings.UseLegacyHelper ? LocalizedStrings.GetString(605139) : LocalizedStrings.GetString(605361);
            }
        }

        public bool Start()
        {
            // Port 0 lets the OS choose a free loopback port, which is read back on the next line.
            var tcpListener = new TcpListener(new IPEndPoint(IPAddress.Loopback, 0));
            tcpListener.Start();
            int port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            string[] args = {port.ToString(CultureInfo.InvariantCulture), MonoMac.Foundation.NSProcessInfo.ProcessInfo.ProcessIdentifier.ToString(CultureInfo.InvariantCulture)};
            hasFailed = false;

            helperProcess = Process.Start(helperPath, string.Join(LocalizedStrings.GetString(65), args));
            helperProcess.EnableRaisingEvents = true;
            helperProcess.Exited += OnHelperExited;

            TcpClient client = null;
            tcpListener.BeginAcceptTcpClient(result =>
            {
                var listener = (TcpListener)result.AsyncState;
                try
                {
                    client = listener.EndAcceptTcpClient(result);
                    client.NoDelay = true;
                    connected = true;
                }
                catch (Exception)
                {}
                finally
                {
                    // The event is set in finally so that the wait below wakes even when the
                    // accept throws.
                    acceptedEvent.Set();
                }
            }, tcpListener);

            acceptedEvent.WaitOne(TimeSpan.FromSeconds(5));
            // After a timeout, stopping the listener abandons the pending accept.
            // EndAcceptTcpClient in the callback then throws and is swallowed, leaving connected
            // false.
            tcpListener.Stop();

            if (!connected)
            {
                if (!helperProcess.HasExited)
                    helperProcess.Kill();
                hasFailed = true;
                return false;
            }

            Proxy.Connect(client);
            return true;
        }

        /// <summary>
        /// Runs on the process's exit event. Client is still null if the helper quit before
        /// connecting, hence the null-conditional call. Setting the failed flag makes EnsureHelper
        /// build a new client.
        /// </summary>
        private void OnHelperExited(object sender, EventArgs e)
        {
            Proxy.Client?.Close();
            hasFailed = true;
        }
    }
}

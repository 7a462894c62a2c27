/*
 * Bridges a local loopback TCP port to the KVM port of the configured host, with TLS if the
 * configuration asks for it. Start records the remote desktop state reported by WSMan and requests
 * Enabled if it was Disabled. It then listens for one local client, and the accept callback opens
 * the KVM connection. OnClientConnected runs redirection start, authentication and KVM start in
 * that order on the shared currentSession. A background thread then copies bytes both ways until
 * keepForwarding turns false or an error occurs, and EndSession closes the streams, restores the
 * earlier state and raises OnDisconnection.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Daldevel.AMT
{
    public class AmtProxy
    {
        #region Constructors

        /// <summary>
        /// Only stores the configuration; no state query or connection happens until Start.
        /// </summary>
        public AmtProxy(AmtConfiguration amtConfiguration)
        {
            AmtConfiguration = amtConfiguration;
        }

        #endregion

        #region Events

        public delegate void AmtProxyEventHandler(AmtProxy proxy);

        /// <summary>
        /// Raised from EndSession when a session that reached OnClientConnected is torn down, on
        /// whichever thread ended it (accept, TLS or forwarding thread).
        /// </summary>
        public event AmtProxyEventHandler OnDisconnection;

        /// <summary>
        /// Receives every diagnostic message; with no subscriber, Log drops them.
        /// </summary>
        public event Action<string> OnLog;

        #endregion

        #region Properties

        public AmtConfiguration AmtConfiguration { get; private set; }

        /// <summary>
        /// State in effect while the proxy runs; it differs from OldState only when Start had to
        /// enable the remote desktop.
        /// </summary>
        private RemoteDesktopState CurrentState { get; set; }

        /// <summary>
        /// State read at Start; EndSession requests it again when CurrentState was changed, so the
        /// host ends as it was found.
        /// </summary>
        private RemoteDesktopState OldState { get; set; }

        /// <summary>
        /// Port to listen on, set before Start; 0 lets the OS pick a free port, and
        /// AcceptConnections overwrites the value with the port actually bound.
        /// </summary>
        public int ProxyPort { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Set by OnClientConnected and cleared by EndSession; every handshake step, the
        /// authenticator and the forwarding thread all read it.
        /// </summary>
        private Session currentSession;

        /// <summary>
        /// Loop condition of the forwarding thread; Stop and forwarding errors clear it, and the
        /// thread then calls EndSession.
        /// </summary>
        private bool keepForwarding;

        private TcpListener listener;

        #endregion

        #region Public methods

        public void Start()
        {
            // The state query and any change request happen before the listener exists, so the
            // state is settled before a client can connect.
            CurrentState = WSMan.GetRemoteDesktopState(AmtConfiguration);
            OldState = CurrentState;

            // Ensure that the Remote Desktop is enabled.
            if (CurrentState == RemoteDesktopState.Disabled)
            {
                CurrentState = RemoteDesktopState.Enabled;
                WSMan.RequestRemoteDesktopStateChange(AmtConfiguration, CurrentState);
            }

            // Reset to true on every Start so a forwarding thread started for the new client runs
            // even after an earlier Stop.
            keepForwarding = true;

            AcceptConnections();
        }

        /// <summary>
        /// Returns at once if Start never created a listener. Stopping the listener makes a pending
        /// accept end in ObjectDisposedException, which the callback handles; clearing
        /// keepForwarding makes a running forwarding thread leave its loop and end the session.
        /// </summary>
        public void Stop()
        {
            if (listener == null) return;

            listener.Stop();
            keepForwarding = false;
        }

        #endregion

        #region Private static methods

        /// <summary>
        /// Returns true for every certificate whatever sslPolicyErrors holds, so the TLS handshake
        /// with the KVM port does not fail on certificate checks.
        /// </summary>
        private static bool OnRemoteCertificateValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

        private static X509Certificate OnLocalCertificateSelection(object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
        {
            // The server does not require the client to provide a certificate.
            return null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Binds to the loopback address only and arms a single asynchronous accept; the callback
        /// does not re-arm it, so each Start serves at most one client.
        /// </summary>
        private void AcceptConnections()
        {
            var listenerEp = new IPEndPoint(IPAddress.Loopback, ProxyPort);
            listener = new TcpListener(listenerEp);
            listener.Start();

            // Keep the port actually assigned to the listener
            ProxyPort = ((IPEndPoint) listener.LocalEndpoint).Port;

            // The listener is passed as state so the callback ends the accept on the same object
            // it was started on.
            listener.BeginAcceptTcpClient(ar =>
            {
                var tmpListener = (TcpListener) ar.AsyncState;
                TcpClient client;
                try
                {
                    client = tmpListener.EndAcceptTcpClient(ar);
                }
                catch (ObjectDisposedException)
                {
                    // Stopped before any client connected.
                    return;
                }

                // The KVM connection opens only after a local client arrives; if it fails, the
                // client is closed and no session or disconnection event follows.
                var kvm = GetKvmConnection();
                if (kvm == null)
                {
                    client.Close();
                    return;
                }

                if (AmtConfiguration.UseTls)
                {
                    // leaveInnerStreamOpen is false, so closing this SslStream also closes the KVM
                    // network stream.
                    var sslStream = new SslStream(kvm.GetStream(), false, OnRemoteCertificateValidation, OnLocalCertificateSelection);

                    // Uses TLS 1.0 against the configured host name with no revocation check; the
                    // state array order client, kvm, sslStream must match the unpacking in
                    // OnSslAuthenticationEnd.
                    sslStream.BeginAuthenticateAsClient(AmtConfiguration.Host, null, SslProtocols.Tls, false, OnSslAuthenticationEnd, new object [] { client, kvm, sslStream });
                }
                else
                {
                    OnClientConnected(new Session(client, kvm));
                }

            }, listener);
        }

        /// <summary>
        /// Finishes the TLS handshake on a callback thread; on failure it closes the SslStream,
        /// which also closes the KVM stream, then the local client, and no session is created.
        /// </summary>
        private void OnSslAuthenticationEnd(IAsyncResult ar)
        {
            var data = ((object [])ar.AsyncState);
            var client = (TcpClient) data[0];
            var kvm = (TcpClient) data[1];
            var sslStream = (SslStream)data[2];

            try
            {
                sslStream.EndAuthenticateAsClient(ar);
            }
            catch (Exception ex)
            {
                Log($"SSL authentication attempt failed because of the following exception: {ex.Message}");
                sslStream.Close();
                client.Close();
                return;
            }

            OnClientConnected(new Session(client, kvm, sslStream));
        }

        /// <summary>
        /// Asks the server for its supported methods with a bare AuthenticationModel (AuthType 0,
        /// DataLength 0); the reply header is followed by DataLength bytes, one method id each.
        /// Methods are tried in server order until one authenticator succeeds, and unknown ids are
        /// skipped. Any exception, including a short reply, is logged and counts as failure.
        /// </summary>
        private bool Authenticate()
        {
            try
            {
                var amodel = new AuthenticationModel();
                currentSession.KvmSend(amodel.ToByteArray());
                
                var replyBytes = currentSession.KvmRead(AuthenticationModel.Length);
                amodel = AuthenticationModel.FromByteArray(replyBytes);
                // Status is byte 1 of the reply header; any nonzero value stops before the method
                // list is read.
                if (amodel.Header.Status != 0)
                {
                    Log($"Authentication failed with code:{amodel.Header.Status}");
                    return false;
                }

                var relevantDataBytes = currentSession.KvmRead(amodel.DataLength);

                foreach (var method in relevantDataBytes)
                {
                    var authenticator = GetAuthenticator(method);
                    if(authenticator == null)
                        continue;

                    if(authenticator.Authenticate())
                        return true;

                    Log($"Couldn't authenticate using {authenticator.Method}");
                }
            }
            catch (Exception ex)
            {
                Log($"Authentication attempt failed because of the following exception: {ex.Message}");
                return false;
            }

            Log("Failed to authenticate with server");
            return false;
        }

        /// <summary>
        /// Returns without effect when no session is current, so a call after the session was
        /// already ended neither restores state nor raises OnDisconnection again.
        /// </summary>
        private void EndSession()
        {
            if (currentSession != null)
            {
                currentSession.EndSession();
                currentSession = null;

                // Restores the state read at Start only if Start changed it.
                if (OldState != CurrentState)
                {
                    WSMan.RequestRemoteDesktopStateChange(AmtConfiguration, OldState);
                }

                OnDisconnection?.Invoke(this);
            }
        }

        /// <summary>
        /// On a new thread, polls both sides: bytes waiting on the KVM socket are read and written
        /// to the client, then bytes waiting from the client are sent to the KVM side. The first
        /// exception is logged and ends the loop, and the thread then calls EndSession itself.
        /// </summary>
        private void ForwardData()
        {
            var forwardData = new Thread(() =>
            {
                while (keepForwarding)
                {
                    try
                    {
                        // AMT -> Client
                        var amtDataLength = currentSession.AmtAvailableDataLenght;
                        if (amtDataLength > 0)
                            currentSession.ClientSend(currentSession.KvmRead(amtDataLength));

                        // Client -> AMT
                        var clientDataLength = currentSession.ClientAvailableDataLenght;
                        if (clientDataLength > 0)
                            currentSession.KvmSend(currentSession.ClientRead(clientDataLength));
                    }
                    catch (Exception ex)
                    {
                        Log($"Forwarding communication failed because of the following exception: {ex.Message}");
                        keepForwarding = false;
                    }
                }

                EndSession();
            });

            forwardData.Start();
        }

        /// <summary>
        /// Maps a method id from the server's list to an authenticator; only AUTH_TYPE_DIGEST2 is
        /// recognized and others give null. The authenticator uses currentSession, so it must be
        /// created after the session is set.
        /// </summary>
        private IAuthenticator GetAuthenticator(byte method)
        {
            IAuthenticator authenticator = null;

            switch (method)
            {
                case DigestAuthenticator.AUTH_TYPE_DIGEST2:
                    authenticator = new DigestAuthenticator(currentSession, AmtConfiguration.Username, AmtConfiguration.Password);
                    break;
            }

            return authenticator;
        }

        /// <summary>
        /// Logs the exception and returns null instead of throwing when the connection fails.
        /// </summary>
        private TcpClient GetKvmConnection()
        {
            TcpClient kvm = null;

            try
            {
                kvm = new TcpClient(AmtConfiguration.Host, AmtConfiguration.GetPort(PortType.KVM));
            }
            catch (Exception ex)
            {
                Log($"Couldn't connect to KVM because of the following exception: {ex.Message}");
            }

            return kvm;
        }

        private void Log(string message)
        {
            OnLog?.Invoke(message);
        }

        /// <summary>
        /// Runs on the accept or TLS callback thread, so the blocking handshake reads occupy that
        /// thread. The redirection session opens before authentication, and KVM redirection starts
        /// only after authentication succeeds. A failure at any step ends the session, which also
        /// restores the remote desktop state and raises OnDisconnection.
        /// </summary>
        private void OnClientConnected(Session session)
        {
            currentSession = session;

            if (!StartRedirection())
            {
                EndSession();
                return;
            }

            if (!Authenticate())
            {
                EndSession();
                return;
            }

            if (!StartKVMRedirection())
            {
                EndSession();
                return;
            }

            ForwardData();
        }

        /// <summary>
        /// Sends an 8-byte request with Status 0 and reads an 8-byte reply; succeeds only when the
        /// reply's Int32 at offset 4 is 0.
        /// </summary>
        private bool StartKVMRedirection()
        {
            try
            {
                var startRedirectionModel = new StartKVMRedirectionModel();

                currentSession.KvmSend(startRedirectionModel.ToByteArray());

                var reply = currentSession.KvmRead(StartKVMRedirectionModel.Length);
                startRedirectionModel = StartKVMRedirectionModel.FromByteArray(reply);

                return startRedirectionModel.Status == 0;
            }
            catch (Exception ex)
            {
                Log($"KVMRedirection attempt failed because of the following exception: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Sends the 8-byte start message (header plus session type) and reads a 13-byte reply;
        /// only the header Status is checked, and the other nine bytes are not inspected.
        /// </summary>
        private bool StartRedirection()
        {
            try
            {
                var startRedirectionModel = new StartRedirectionModel();
                
                currentSession.KvmSend(startRedirectionModel.ToByteArray());
                
                var reply = currentSession.KvmRead(StartRedirectionReplyModel.Length);
                var model = StartRedirectionReplyModel.FromByteArray(reply);
                if (model.Header.Status != 0)
                {
                    Log($"Redirection attempt failed with code:{model.Header.Status}");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
               Log($"Redirection attempt failed because of the following exception: {ex.Message}");
                return false;
            }
        }

        #endregion
    }
}

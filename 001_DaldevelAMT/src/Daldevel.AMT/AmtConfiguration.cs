using System;
using System.Security;

namespace Daldevel.AMT
{
    public class AmtConfiguration
    {
        private const int TCP_KVM_PORT = 16994;
        private const int TLS_KVM_PORT = 16995;
        private const int TCP_WEB_PORT = 16992;
        private const int TLS_WEB_PORT = 16993;

        public AmtConfiguration(string host, string username, SecureString password, bool useTls)
        {
            Host = host;
            Username = username;
            Password = password;
            UseTls = useTls;
        }

        public string Host { get; private set; }

        public string Username { get; private set; }

        public SecureString Password { get; private set; }

        public bool UseTls { get; private set; }

        internal int GetPort(PortType type)
        {
            switch (type)
            {
                case PortType.KVM:
                    return UseTls ? TLS_KVM_PORT : TCP_KVM_PORT;

                case PortType.WEB:
                    return UseTls ? TLS_WEB_PORT : TCP_WEB_PORT;

                // Any PortType value other than the two named ones yields port 0.
                default:
                    return 0;
            }
        }

        internal Uri GetUri(string document)
        {
            var scheme = UseTls ? "https" : "http";

            string url = $"{scheme}://{Host}:{GetPort(PortType.WEB)}/{document}";
            return new Uri(url);
        }
    }
}

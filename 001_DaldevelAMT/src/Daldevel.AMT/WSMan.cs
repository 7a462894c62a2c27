/*
 * Reads and changes the KVM redirection state of a remote host by posting hand-built SOAP
 * envelopes to its wsman endpoint. Reading takes two round trips: an Enumerate request returns an
 * enumeration context, and a Pull request then passes that context back to fetch the EnabledState
 * value. Changing the state is one RequestStateChange call whose reply is discarded. Every request
 * goes through PostData, which returns an empty string when getting the response throws a
 * WebException. The reader falls back to EnabledOffline whenever a reply comes back empty.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Daldevel.AMT
{
    /// <summary>
    /// Helper methods to interact with the AMT WSMan service.
    /// </summary>
    public static class WSMan
    {
        /// <summary>Gets the current KVM redirection state.</summary>
        public static RemoteDesktopState GetRemoteDesktopState(AmtConfiguration configuration)
        {
            var context = AcquireEnumerationContext(configuration, "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/CIM_KVMRedirectionSAP", "5a879897-90a3-4179-a888-872f821a1a83");
            // An empty context means the Enumerate post produced no usable context, so no Pull is
            // attempted and the host is reported as offline.
            if (context == string.Empty)
            {
                return RemoteDesktopState.EnabledOffline;
            }

            // The Pull names the same resource URI as the Enumerate call and carries the returned
            // context text unchanged inside EnumerationContext.
            var payload = $@"<?xml version=""1.0""encoding=""UTF-8""?><s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope""xmlns:wsa=""http://schemas.xmlsoap.org/ws/2004/08/addressing""xmlns:wsman=""http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd""xmlns:wsen=""http://schemas.xmlsoap.org/ws/2004/09/enumeration""><s:Header><wsa:Action s:mustUnderstand=""true"">http://schemas.xmlsoap.org/ws/2004/09/enumeration/Pull</wsa:Action><wsa:To s:mustUnderstand=""true"">{configuration.GetUri("wsman")}</wsa:To><wsman:ResourceURI s:mustUnderstand=""true"">http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/CIM_KVMRedirectionSAP</wsman:ResourceURI><wsa:MessageID s:mustUnderstand=""true"">uuid:89bca98d-5c27-4610-8d74-dc554f7790b1</wsa:MessageID><wsa:ReplyTo><wsa:Address>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:Address></wsa:ReplyTo></s:Header><s:Body><wsen:Pull><wsen:EnumerationContext>{context}</wsen:EnumerationContext></wsen:Pull></s:Body></s:Envelope>";
            
            string rsp = PostData(configuration, payload);
            if (rsp == string.Empty)
            { 
                return RemoteDesktopState.EnabledOffline;
            }

            // The value is cut out by plain text search between the opening and closing
            // EnabledState tags, so the h: prefix must match the reply exactly; strStart points
            // just past the opening tag.
            var strStart = rsp.IndexOf("<h:EnabledState>", StringComparison.InvariantCulture) + "<h:EnabledState>".Length;
            var strEnd = rsp.IndexOf("</h:EnabledState>", StringComparison.InvariantCulture);

            if (strStart < 0 || strEnd < 0)
            {
                return RemoteDesktopState.EnabledOffline;
            }

            // Example: a reply holding <h:EnabledState>2</h:EnabledState> yields 2, which maps to
            // Enabled; int.Parse throws if the text between the tags is not an integer.
            int value = int.Parse(rsp.Substring(strStart, strEnd - strStart));
            return GetRemoteDesktopStateFromOrdinal(value);
        }

        /// <summary>Requests a KVM redirection state change.</summary>
        /// <param name="requestedState">Requested state.</param>
        public static void RequestRemoteDesktopStateChange(AmtConfiguration configuration, RemoteDesktopState requestedState)
        {
            // The requested state is sent as its numeric ordinal, and because the reply is ignored
            // and PostData swallows response errors, the caller gets no sign of whether the change
            // took effect.
            var payload = $@"<?xml version=""1.0"" encoding=""UTF-8""?><s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope""xmlns:wsa=""http://schemas.xmlsoap.org/ws/2004/08/addressing""xmlns:wsman=""http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd""xmlns:n1=""http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/CIM_KVMRedirectionSAP""><s:Header><wsa:Action s:mustUnderstand=""true"">http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/CIM_KVMRedirectionSAP/RequestStateChange</wsa:Action><wsa:To s:mustUnderstand=""true"">{configuration.GetUri("wsman")}</wsa:To><wsman:ResourceURI s:mustUnderstand=""true"">http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/CIM_KVMRedirectionSAP</wsman:ResourceURI><wsa:MessageID s:mustUnderstand=""true"">uuid:6c47c3e9-91f1-4737-8529-9a273e749d72</wsa:MessageID><wsa:ReplyTo><wsa:Address>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:Address></wsa:ReplyTo></s:Header><s:Body><n1:RequestStateChange_INPUT><n1:RequestedState>{GetRemoteDesktopStateOrdinal(requestedState)}</n1:RequestedState></n1:RequestStateChange_INPUT></s:Body></s:Envelope>";

            PostData(configuration, payload);
        }

        /// <summary>
        /// Sends a WS-Enumeration Enumerate request for resourceURI, using uuid as the message ID,
        /// and returns the text between the g:EnumerationContext tags, or an empty string when the
        /// post yields no body or the closing tag is missing.
        /// </summary>
        private static string AcquireEnumerationContext(AmtConfiguration configuration, string resourceURI, string uuid)
        {
            var payload = $@"<?xml version=""1.0""encoding=""UTF-8""?><s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope""xmlns:wsa=""http://schemas.xmlsoap.org/ws/2004/08/addressing""xmlns:wsman=""http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd""xmlns:wsen=""http://schemas.xmlsoap.org/ws/2004/09/enumeration""><s:Header><wsa:Action s:mustUnderstand=""true"">http://schemas.xmlsoap.org/ws/2004/09/enumeration/Enumerate</wsa:Action><wsa:To s:mustUnderstand=""true"">{configuration.GetUri("wsman")}</wsa:To><wsman:ResourceURI s:mustUnderstand=""true"">{resourceURI}</wsman:ResourceURI><wsa:MessageID s:mustUnderstand=""true"">uuid:{uuid}</wsa:MessageID><wsa:ReplyTo><wsa:Address>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:Address></wsa:ReplyTo></s:Header><s:Body><wsen:Enumerate/></s:Body></s:Envelope>";

            var rsp = PostData(configuration, payload);

            if (rsp == string.Empty)
            {
                return string.Empty;
            }

            var strStart = rsp.IndexOf("<g:EnumerationContext>", StringComparison.InvariantCulture) + "<g:EnumerationContext>".Length;
            var strEnd = rsp.IndexOf("</g:EnumerationContext>", StringComparison.InvariantCulture);

            if (strStart < 0 || strEnd < 0)
            {
                return string.Empty;
            }

            return rsp.Substring(strStart, strEnd - strStart);
        }

        /// <summary>
        /// Gives the number sent in RequestedState; EnabledOffline has no case of its own and
        /// becomes 0.
        /// </summary>
        private static int GetRemoteDesktopStateOrdinal(RemoteDesktopState state)
        {
            switch (state)
            {
                case RemoteDesktopState.Disabled:
                    return 3;

                case RemoteDesktopState.Enabled:
                    return 2;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Inverse of the mapping above for 2 and 3; every other ordinal, 6 included, reads as
        /// EnabledOffline.
        /// </summary>
        private static RemoteDesktopState GetRemoteDesktopStateFromOrdinal(int ordinal)
        {
            switch (ordinal)
            {
                case 2:
                    return RemoteDesktopState.Enabled;

                case 3:
                    return RemoteDesktopState.Disabled;

                default:
                    return RemoteDesktopState.EnabledOffline;
            }
        }

        private static string PostData(AmtConfiguration configuration, string payload)
        {
            CredentialCache creds = new CredentialCache();
            Uri uri = configuration.GetUri(string.Empty);
            NetworkCredential cred = new NetworkCredential(configuration.Username, configuration.Password.ToStringValue());
            creds.Add(uri, "Digest", cred);

            var req = (HttpWebRequest) WebRequest.Create(configuration.GetUri("wsman"));
            req.Method = "POST";
            req.Credentials = creds;
            req.UserAgent = "Openwsman";
            req.KeepAlive = true;
            req.ContentType = "application/soap+xml;charset=UTF-8";
            // Timeout is in milliseconds, so the request waits at most 10 seconds.
            req.Timeout = 10000;
            // ContentLength is set from the encoded byte count, which must equal what is written
            // to the request stream below.
            byte[] postBytes = Encoding.ASCII.GetBytes(payload);
            req.ContentLength = postBytes.Length;

            // Opening and writing the request stream happen outside the try, so a WebException
            // raised here reaches the caller instead of producing an empty result.
            Stream stm = req.GetRequestStream();
            stm.Write(postBytes, 0, postBytes.Length);
            stm.Close();

            string body = string.Empty;

            try
            {
                var rsp = (HttpWebResponse) req.GetResponse();
                var resStm = new StreamReader(rsp.GetResponseStream());

                // The response is read in 256-character chunks until Read returns 0, and each pass
                // appends only the count actually read.
                char[] buf = new char[256];
                StringBuilder result = new StringBuilder();
                int size = resStm.Read(buf, 0, 256);
                while (size > 0)
                {
                    string str = new string(buf, 0, size);
                    result.Append(str);
                    size = resStm.Read(buf, 0, 256);
                }
                body = result.ToString();
                rsp.Close();
            }
            catch (WebException)
            {
                // ignored
            }

            // body stays empty when getting or reading the response throws a WebException, and
            // GetRemoteDesktopState treats that as an offline host.
            return body;
        }
    }
}

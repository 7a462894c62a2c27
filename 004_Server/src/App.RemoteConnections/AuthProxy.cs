/*
 * Talks to an out-of-process local-authentication helper over one TCP connection, using a small
 * binary request/response protocol. Connect must run first, because it wraps the socket's stream
 * in the reader and writer that every query shares. Each query writes a one-byte request code from
 * the nested enum. It then reads a success flag, a details flag and, only when details exist, a
 * code and two strings. Any failure on the wire is logged and returned as false with empty
 * details, so callers never see an exception from this class.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace App.RemoteConnections
{
    public class AuthProxy
    {
        private BinaryReader reader;
        private TcpClient client;
        private BinaryWriter writer;

        public TcpClient Client
        {
            get { return client; }
        }

        public bool CanEvaluatePolicy(bool useBiometrics, out bool hasDetails, out int code, out string message, out string reason)
        {
            var messageType = useBiometrics ?
                                                    LocalAuthenticationMessageType.CanEvaluatePolicyWithBiometrics :
                                                    LocalAuthenticationMessageType.CanEvaluatePolicy;

            try
            {
                writer.Write((byte)messageType);

                // The response starts with two Booleans: the result, then whether an Int32 code
                // and two length-prefixed strings follow.
                var result = reader.ReadBoolean();

                hasDetails = reader.ReadBoolean();

                if (hasDetails)
                {
                    code = reader.ReadInt32();
                    message = ReadString();
                    reason = ReadString();
                }
                else
                {
                    code = 0;
                    message = string.Empty;
                    reason = string.Empty;
                }

                return result;
            }
            catch (Exception ex)
            {
                // All out values are reset so the method can still return, which makes a broken
                // stream look the same as a refusal without details.
                AppContext.ExceptionLogger.LogException(ex, true);
                hasDetails = false;
                code = 0;
                message = string.Empty;
                reason = string.Empty;

                return false;
            }
        }

        public bool EvaluatePolicy(
            bool useBiometrics,
            string localizedReason,
            string fallbackTitle,
            out bool hasDetails,
            out int code,
            out string message,
            out string reason)
        {
            var messageType = useBiometrics ?
                                                    LocalAuthenticationMessageType.EvaluatePolicyWithBiometrics :
                                                    LocalAuthenticationMessageType.EvaluatePolicy;
            try
            {
                writer.Write((byte)messageType);
                // BinaryWriter sends the string as UTF-8 with a 7-bit encoded length prefix, which
                // differs from the Int32-length form ReadString reads back. A null reason makes
                // the writer throw, and that ends in the catch block.
                writer.Write(localizedReason);
                // A null title is sent as a lone false flag with no string after it, so "no title"
                // stays distinct from an empty title.
                bool hasFallbackTitle = fallbackTitle != null;
                writer.Write(hasFallbackTitle);
                if (hasFallbackTitle)
                    writer.Write(fallbackTitle);

                var result = reader.ReadBoolean();

                hasDetails = reader.ReadBoolean();

                if (hasDetails)
                {
                    code = reader.ReadInt32();
                    message = ReadString();
                    reason = ReadString();
                }
                else
                {
                    code = 0;
                    message = string.Empty;
                    reason = string.Empty;
                }

                return result;
            }
            catch (Exception ex)
            {
                AppContext.ExceptionLogger.LogException(ex, true);
                hasDetails = false;
                code = 0;
                message = string.Empty;
                reason = string.Empty;

                return false;
            }
        }

        public void Connect(TcpClient tcpClient)
        {
            client = tcpClient;
            reader = new BinaryReader(tcpClient.GetStream());
            writer = new BinaryWriter(tcpClient.GetStream());
        }

        /// <summary>
        /// Reinterprets the raw bytes as UTF-16 code units in host memory order; for example, 6
        /// bytes become 3 characters.
        /// </summary>
        private static string BytesToString(byte[] bytes)
        {
            char[] chars = new char[bytes.Length / 2];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        /// <summary>
        /// Reads an Int32 byte count and then that many bytes. A count of zero or less returns an
        /// empty string without reading any more.
        /// </summary>
        private string ReadString()
        {
            var length = reader.ReadInt32();
            if (length > 0) {
                var bytes = reader.ReadBytes(length);
                return BytesToString(bytes);
            }

            return string.Empty;
        }

        public enum LocalAuthenticationMessageType
        {
            CanEvaluatePolicy = 0,
            CanEvaluatePolicyWithBiometrics = 1,
            EvaluatePolicy = 2,
            EvaluatePolicyWithBiometrics = 3
        }
    }
}

/*
 * Serves LocalAuthentication requests over a TCP stream on a background thread. Each request byte
 * selects checking or running a policy, with or without biometrics. The answer is written and
 * flushed before the next byte is read. An unknown byte or an IOException ends the loop, closes
 * the connection and terminates the app on the main thread.
 */
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Foundation;
using AppKit;
using LocalAuthentication;

namespace LocalAuthenticationUtility
{
    /// <summary>
    /// Receive casts each request byte to this type, so any byte outside 0 to 3 falls to the
    /// default case.
    /// </summary>
    public enum LocalAuthenticationMessageType : int
    {
        CanEvaluatePolicy = 0,
        CanEvaluatePolicyWithBiometrics = 1,
        EvaluatePolicy = 2,
        EvaluatePolicyWithBiometrics = 3
    }

    public class LocalAuthenticationProxy
    {
        readonly TcpClient client;
        readonly BinaryReader reader;
        readonly BinaryWriter writer;

        public LocalAuthenticationProxy(TcpClient client)
        {
            this.client = client;
            reader = new BinaryReader(client.GetStream());
            writer = new BinaryWriter(client.GetStream());
        }

        public void StartReceiving()
        {
            // The background flag keeps this thread from holding the process open. Reads and
            // writes on the stream happen only on this thread.
            new Thread(Receive) { IsBackground = true }.Start();
        }

        // One request byte (and the reason and fallback title of an evaluation), answered as
        // result, hasDetails, then the error's code, message and reason.
        void Receive()
        {
            try {
                while (true) {
                    switch ((LocalAuthenticationMessageType)reader.ReadByte()) {
                    case LocalAuthenticationMessageType.CanEvaluatePolicy:
                        CanEvaluatePolicy(LAPolicy.DeviceOwnerAuthentication);
                        break;
                    case LocalAuthenticationMessageType.CanEvaluatePolicyWithBiometrics:
                        CanEvaluatePolicy(LAPolicy.DeviceOwnerAuthenticationWithBiometrics);
                        break;
                    case LocalAuthenticationMessageType.EvaluatePolicy:
                        EvaluatePolicy(LAPolicy.DeviceOwnerAuthentication);
                        break;
                    case LocalAuthenticationMessageType.EvaluatePolicyWithBiometrics:
                        EvaluatePolicy(LAPolicy.DeviceOwnerAuthenticationWithBiometrics);
                        break;
                    default:
                        // An unknown request leaves the loop through finally, which shuts the
                        // whole app down.
                        return;
                    }
                    // Flushing pushes the full answer to the peer before the next ReadByte blocks.
                    writer.Flush();
                }
            } catch (IOException) {
            } finally {
                client.Close();
                NSApplication.SharedApplication.BeginInvokeOnMainThread(() => NSApplication.SharedApplication.Terminate(null));
            }
        }

        void CanEvaluatePolicy(LAPolicy policy)
        {
            NSError error;
            var result = new LAContext().CanEvaluatePolicy(policy, out error);
            WriteAnswer(result, error);
        }

        void EvaluatePolicy(LAPolicy policy)
        {
            var localizedReason = reader.ReadString();
            // The fallback title is read only when a true boolean comes before it; otherwise the
            // context keeps its default.
            var fallbackTitle = reader.ReadBoolean() ? reader.ReadString() : null;

            var context = new LAContext();
            if (fallbackTitle != null) {
                context.LocalizedFallbackTitle = fallbackTitle;
            }

            // EvaluatePolicy replies through a callback, and the event blocks this thread until it
            // runs. Requests are therefore answered one at a time, in order.
            using var replied = new ManualResetEvent(false);
            var result = false;
            NSError error = null;
            context.EvaluatePolicy(policy, localizedReason, (success, replyError) => {
                result = success;
                error = replyError;
                replied.Set();
            });
            replied.WaitOne();

            WriteAnswer(result, error);
        }

        void WriteAnswer(bool result, NSError error)
        {
            writer.Write(result);
            // This flag tells the peer whether the error's code, description and reason follow.
            writer.Write(error != null);
            if (error != null) {
                writer.Write((int)error.Code);
                WriteString(error.LocalizedDescription);
                WriteString(error.LocalizedFailureReason);
            }
        }

        void WriteString(string value)
        {
            // Each string is sent as a 32-bit byte count, then UTF-16 little-endian bytes, so "OK"
            // becomes 4 followed by 4 bytes. A null string becomes count 0.
            var bytes = Encoding.Unicode.GetBytes(value ?? string.Empty);
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }
    }
}

/*
 * Holds the two connections of one proxied session, the local client and the KVM side, with a
 * BinaryReader and BinaryWriter on each stream. The KVM side uses the stream passed in when there
 * is one, such as an SslStream, otherwise the socket's network stream. Writes flush at once, and
 * reads block until the requested count arrives or the stream ends.
 */
using System.IO;
using System.Net.Sockets;

namespace Daldevel.AMT
{
    public class Session
    {
        private readonly BinaryReader clientReader;
        private readonly BinaryWriter clientWriter;
        private readonly BinaryReader kvmReader;
        private readonly BinaryWriter kvmWriter;
        private readonly TcpClient tcpAmt;
        private readonly TcpClient tcpClient;

        public Session(TcpClient client, TcpClient kvm, Stream kvmStream = null)
        {
            tcpClient = client;
            var clientStream = client.GetStream();

            clientReader = new BinaryReader(clientStream);
            clientWriter = new BinaryWriter(clientStream);

            tcpAmt = kvm;
            kvmStream = kvmStream ?? kvm.GetStream();

            kvmReader = new BinaryReader(kvmStream);
            kvmWriter = new BinaryWriter(kvmStream);
        }

        /// <summary>
        /// Bytes waiting in the KVM socket's receive buffer, counted below any stream wrapper such
        /// as TLS.
        /// </summary>
        public int AmtAvailableDataLenght => tcpAmt.Available;

        public int ClientAvailableDataLenght => tcpClient.Available;

        public byte[] ClientRead(int count)
        {
            return clientReader.ReadBytes(count);
        }

        public void ClientSend(byte[] bytes)
        {
            clientWriter.Write(bytes);
            clientWriter.Flush();
        }

        /// <summary>
        /// Closing the readers also closes their underlying streams, which shuts both connections.
        /// </summary>
        public void EndSession()
        {
            kvmReader.Close();
            clientReader.Close();
        }

        /// <summary>
        /// Returns fewer than count bytes only when the stream ends first.
        /// </summary>
        public byte[] KvmRead(int count)
        {
            return kvmReader.ReadBytes(count);
        }

        public void KvmSend(byte[] bytes)
        {
            kvmWriter.Write(bytes);
            kvmWriter.Flush();
        }
    }
}

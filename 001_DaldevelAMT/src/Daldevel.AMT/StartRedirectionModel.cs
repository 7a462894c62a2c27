/*
 * Builds the 8-byte message that opens a redirection session: a header of type
 * StartRedirectionSession with byte 1 set to 1, then the four ASCII bytes "KVMR" as the session
 * type.
 */
using System;
using System.Text;

namespace Daldevel.AMT
{
    internal class StartRedirectionModel
    {
        private readonly HeaderModel header;
        private readonly byte[] sessionType = Encoding.ASCII.GetBytes("KVMR");

        public StartRedirectionModel()
        {
            header = new HeaderModel {Type = (byte) MessageType.StartRedirectionSession, LinkPreference = 1};
        }

        /// <summary>
        /// 4 header bytes + 4 session type bytes = 8.
        /// </summary>
        public static int Length => HeaderModel.Length + 4;

        public byte[] ToByteArray()
        {
            var data = new byte[Length];

            Array.Copy(header.ToByteArray(), data, HeaderModel.Length);
            Array.Copy(sessionType, 0, data, HeaderModel.Length, sessionType.Length);

            return data;
        }
    }
}

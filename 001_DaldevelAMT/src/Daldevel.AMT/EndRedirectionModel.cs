/*
 * Serializes the 4-byte end-of-session message: a header of type EndRedirectionSession with byte 1
 * set to 0 and no payload.
 */
using System;

namespace Daldevel.AMT
{
    internal class EndRedirectionModel
    {
        private readonly HeaderModel header;

        public EndRedirectionModel()
        {
            header = new HeaderModel {Type = (byte) MessageType.EndRedirectionSession, LinkPreference = 0};
        }

        public static int Length => HeaderModel.Length;

        public byte[] ToByteArray()
        {
            var data = new byte[Length];

            Array.Copy(header.ToByteArray(), data, HeaderModel.Length);

            return data;
        }
    }
}

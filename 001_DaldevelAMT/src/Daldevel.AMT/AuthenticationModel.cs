/*
 * Encodes the 9-byte authentication message: a 4-byte header of type AuthenticateSession, one
 * AuthType byte, and a 4-byte DataLength giving how many payload bytes follow. ToByteArray and
 * FromByteArray use the same offsets.
 */
using System;

namespace Daldevel.AMT
{
    internal class AuthenticationModel
    {
        public AuthenticationModel()
        {
            Header = new HeaderModel
            {
                Type = (byte) MessageType.AuthenticateSession,
                LinkPreference = 0
            };
        }

        /// <summary>
        /// 4 header bytes + 1 AuthType byte + 4 DataLength bytes = 9.
        /// </summary>
        public static int Length => HeaderModel.Length + 5;

        public byte AuthType { get; set; }
        public int DataLength { get; set; }
        public HeaderModel Header { get; private set; }

        /// <summary>
        /// Needs at least 9 bytes; DataLength goes through BitConverter, so it is read in the
        /// machine's byte order.
        /// </summary>
        public static AuthenticationModel FromByteArray(byte[] bytes)
        {
            var model = new AuthenticationModel
            {
                Header = HeaderModel.FromByteArray(bytes),
                AuthType = bytes[HeaderModel.Length],
                DataLength = BitConverter.ToInt32(bytes, HeaderModel.Length + 1)
            };

            return model;
        }

        public byte[] ToByteArray()
        {
            var data = new byte[Length];

            var offset = 0;

            Array.Copy(Header.ToByteArray(), data, HeaderModel.Length);
            offset += HeaderModel.Length;
            data[offset++] = AuthType;
            Array.Copy(BitConverter.GetBytes(DataLength), 0, data, offset, 4);

            return data;
        }
    }
}

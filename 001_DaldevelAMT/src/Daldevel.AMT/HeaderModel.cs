/*
 * Encodes the 4-byte header that starts each redirection message: message type at byte 0, a byte
 * at offset 1 exposed both as LinkPreference and as Status, and two reserved zero bytes.
 */
using System;

namespace Daldevel.AMT
{
    internal class HeaderModel
    {
        private byte linkPreference;

        public static int Length => 4;

        public byte LinkPreference
        {
            get
            {
                return linkPreference;
            }
            set
            {
                linkPreference = value;
            }
        }

        /// <summary>
        /// Reads and writes the same linkPreference field, so Status and LinkPreference always hold
        /// the same byte 1; replies use it as a status code.
        /// </summary>
        public byte Status
        {
            get
            {
                return linkPreference;
            }
            set
            {
                linkPreference = value;
            }
        }

        public byte Type { get; set; }

        /// <summary>
        /// Reads only bytes 0 and 1; the reserved bytes are ignored.
        /// </summary>
        public static HeaderModel FromByteArray(byte[] bytes)
        {
            var model = new HeaderModel
            {
                Type = bytes[0],
                LinkPreference = bytes[1]
            };
            
            return model;
        }

        public byte[] ToByteArray()
        {
            var data = new byte[Length];

            data[0] = Type;
            data[1] = LinkPreference;
            data[2] = 0; //Reserved
            data[3] = 0; //Reserved

            return data;
        }
    }
}

/*
 * Encodes the 8-byte message that starts KVM data flow after authentication: message type at byte
 * 0, bytes 1-3 zero, and an Int32 status at bytes 4-7 in BitConverter's byte order. The request
 * carries status 0, and the reply is parsed with the same layout.
 */
using System;

namespace Daldevel.AMT
{
    public class StartKVMRedirectionModel
    {
        public StartKVMRedirectionModel()
        {
            KVMMessageType = (byte) MessageType.StartKVMRedirection;
        }

        public static int Length => 8;
        public byte KVMMessageType { get; set; }
        public int Status { get; set; }

        public static StartKVMRedirectionModel FromByteArray(byte[] bytes)
        {
            var model = new StartKVMRedirectionModel
            {
                KVMMessageType = bytes[0],
                Status = BitConverter.ToInt32(bytes, 4)
            };

            return model;
        }

        public byte[] ToByteArray()
        {
            var data = new byte[Length];
            data[0] = KVMMessageType;
            Array.Copy(BitConverter.GetBytes(Status), 0, data, 4, 4);
            return data;
        }
    }
}

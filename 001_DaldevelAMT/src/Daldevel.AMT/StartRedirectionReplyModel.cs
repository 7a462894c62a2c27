/*
 * Parses the 13-byte reply to the start-redirection message: a 4-byte header whose byte 1 is read
 * as Status, then nine bytes kept as reserved.
 */
using System;

namespace Daldevel.AMT
{
    internal class StartRedirectionReplyModel
    {
        private readonly byte[] reserved = new byte[9];

        public StartRedirectionReplyModel()
        {
            Header = new HeaderModel();
        }

        public static int Length => HeaderModel.Length + 9;

        public HeaderModel Header { get; private set; }

        public static StartRedirectionReplyModel FromByteArray(byte[] bytes)
        {
            var model = new StartRedirectionReplyModel
            {
                Header = HeaderModel.FromByteArray(bytes)
            };

            // Needs at least 13 input bytes, or Array.Copy throws, which StartRedirection catches.
            Array.Copy(bytes, HeaderModel.Length, model.reserved, 0, model.reserved.Length);

            return model;
        }
    }
}

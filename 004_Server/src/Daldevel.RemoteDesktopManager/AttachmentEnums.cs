using System;

namespace Daldevel.RemoteDesktopManager
{
    // How an attachment's data is stored.
    [Flags]
    public enum AttachmentFlags
    {
        None = 0,
        /// <summary>
        /// A bit flag. Values combine with |, so new flags must take 2, 4, 8 and so on.
        /// </summary>
        Compressed = 1
    }

    // The kinds of attachment that a connection keeps for itself (not shown in its attachment list).
    public enum PrivateAttachmentType
    {
        Document = 0,
        Icon = 1,
        Image = 2
    }
}

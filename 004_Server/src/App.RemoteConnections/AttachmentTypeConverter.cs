namespace App.RemoteConnections
{
    // The value stored in the PrivateSubType column for a kind of private attachment.
    public static class AttachmentTypeConverter
    {
        /// <summary>
        /// Uses the enum member's name, so renaming a member changes the stored value, and rows
        /// saved under the old name no longer match.
        /// </summary>
        public static string ToStorageValue(Daldevel.RemoteDesktopManager.PrivateAttachmentType privateType)
        {
            return privateType.ToString();
        }
    }
}

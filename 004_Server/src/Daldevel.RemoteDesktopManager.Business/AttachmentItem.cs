using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    // A file attached to a connection; its data is kept apart, by the data source's attachment repository.
    public class AttachmentItem
    {
        public AttachmentItem()
        {
            // A new item gets a fresh ID, so two new items never share one. The setter lets a
            // stored ID replace it.
            this.ID = Guid.NewGuid();
        }

        public Guid ID { get; set; }

        public Guid ConnectionID { get; set; }

        public string Filename { get; set; }

        public int Size { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreationDateTime { get; set; }

        public string GroupName { get; set; }

        public Guid SecurityGroup { get; set; }

        public bool IsPrivate { get; set; }

        public string PrivateSubType { get; set; }

        public Guid HistoryID { get; set; }
    }
}

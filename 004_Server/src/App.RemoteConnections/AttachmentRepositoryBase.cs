/*
 * Defines what a storage back end implements for connection attachments: listing, reading, saving,
 * updating and deleting them, plus lookups of private attachments by type and of the first
 * attachment of a sub-type. Add and Remove are conveniences that route to the abstract
 * SaveAttachment and DeleteAttachment, so a subclass only supplies the abstract members. PackData
 * and UnpackData give subclasses a gzip round trip for stored bytes, so data packed by one comes
 * back unchanged from the other.
 */
using System;
using System.IO;
using System.IO.Compression;
using Daldevel.RemoteDesktopManager.Business;

namespace App.RemoteConnections
{
    // Where a data source keeps its connections' attachments; Parent is what the repository stores through.
    public abstract class AttachmentRepositoryBase
    {
        public object Parent { get; set; }

        public abstract void DeleteAttachment(AttachmentItem attachment);

        public abstract void DeleteConnectionAttachments(Connection connection, Object transaction);

        public abstract ItemList<AttachmentItem> GetAttachments(Connection connection);

        public abstract byte[] GetAttachmentData(AttachmentItem attachment);

        public abstract AttachmentItem GetPrivateAttachment(string connectionId, Daldevel.RemoteDesktopManager.PrivateAttachmentType privateType);

        public abstract ItemList<AttachmentItem> GetPrivateAttachments(Connection connection, Daldevel.RemoteDesktopManager.PrivateAttachmentType privateType);

        public abstract AttachmentItem GetFirstAttachment(Connection connection, string privateSubType);

        public abstract void SaveAttachment(AttachmentItem attachment, string fileName, byte[] data);

        public abstract void UpdateAttachment(AttachmentItem attachment);

        public abstract void SaveAttachmentFile(AttachmentItem attachment, string filePath);

        public void Add(AttachmentItem attachment, string filePath)
        {
            // The whole file is read into memory before saving, and the path itself is passed as
            // the file name; a missing or unreadable file throws here before any save is
            // attempted.
            this.SaveAttachment(attachment, filePath, File.ReadAllBytes(filePath));
        }

        public void Remove(AttachmentItem attachment)
        {
            this.DeleteAttachment(attachment);
        }

        // The data is stored compressed (AttachmentFlags.Compressed).
        protected byte[] PackData(AttachmentItem attachment, byte[] data)
        {
            using (MemoryStream packed = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(packed, CompressionMode.Compress))
                {
                    zip.Write(data, 0, data.Length);
                }
                // This runs after the gzip stream's using block has closed it, which flushes its
                // last block and footer into the buffer; reading the buffer inside that block
                // would give truncated data. ToArray still works on a closed MemoryStream.
                return packed.ToArray();
            }
        }

        protected byte[] UnpackData(AttachmentItem attachment, byte[] data)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream unpacked = new MemoryStream())
            {
                // Throws if the bytes are not valid gzip data, for example bytes that were stored
                // without going through PackData.
                zip.CopyTo(unpacked);
                return unpacked.ToArray();
            }
        }
    }
}

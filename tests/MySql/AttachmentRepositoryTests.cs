/*
 * Exercises the attachment repository of a MySQL data source against a real MariaDB server that
 * the class fixture starts once and shares. Most tests work on newly created Connection objects,
 * and the repository lists attachments per connection. Save builds an attachment for a connection
 * and stores text under a folder path whose file name becomes the stored name. The tests cover
 * data round trips, updates, loading from a file, private attachments by type, deletion inside and
 * outside a transaction, and null input.
 */
using System.IO;
using System.Linq;
using System.Text;
using App.RemoteConnections;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using MySqlConnector;
using Xunit;

namespace Tests.MySql
{
    // J12: the MySQL data source's own attachment store. SetDocumentFile sets the current data source: one at a time with
    // the other ConnectionHelpers tests.
    [Collection("ConnectionHelpers")]
    public class AttachmentRepositoryTests : IClassFixture<MariaDbServer>
    {
        private readonly MariaDbServer server;
        private readonly AttachmentRepositoryBase repository;

        public AttachmentRepositoryTests(MariaDbServer server)
        {
            this.server = server;
            // One repository, taken from one data source, serves every test in the class.
            repository = server.DataSource().Attachment;
        }

        private AttachmentItem Save(Connection connection, string name, string text, bool isPrivate = false, string subType = "")
        {
            AttachmentItem attachment = new AttachmentItem { ConnectionID = connection.ID, IsPrivate = isPrivate, PrivateSubType = subType };
            // Only the file name part of the path is kept as Filename, as the listed notes.txt
            // shows.
            repository.SaveAttachment(attachment, "/some/folder/" + name, Encoding.UTF8.GetBytes(text));
            return attachment;
        }

        [Fact]
        public void SavedAttachmentGivesBackItsData()
        {
            Connection connection = new Connection();
            // 200 lines of 16 characters each give 3200 bytes of data.
            string text = string.Concat(Enumerable.Repeat("a line of notes\n", 200));
            AttachmentItem attachment = Save(connection, "notes.txt", text);

            Assert.Equal(text, Encoding.UTF8.GetString(repository.GetAttachmentData(attachment)));
            AttachmentItem listed = Assert.Single(repository.GetAttachments(connection));
            Assert.Equal(attachment.ID, listed.ID);
            Assert.Equal("notes.txt", listed.Filename);
            // Size is the UTF-8 byte count of the saved data. CreatedBy is filled from
            // CurrentUser.
            Assert.Equal(Encoding.UTF8.GetByteCount(text), listed.Size);
            Assert.Equal(CurrentUser.CurrentUserName, listed.CreatedBy);
        }

        [Fact]
        public void SavingAgainUpdatesTheAttachmentAndItsData()
        {
            Connection connection = new Connection();
            AttachmentItem attachment = Save(connection, "a.txt", "first");
            attachment.GroupName = "Servers";

            // Saving the same item again updates its row: the new group, the bare file name b.txt,
            // and Size 7 for the seven bytes of "second!".
            repository.SaveAttachment(attachment, "b.txt", Encoding.UTF8.GetBytes("second!"));

            AttachmentItem listed = Assert.Single(repository.GetAttachments(connection));
            Assert.Equal("Servers", listed.GroupName);
            Assert.Equal("b.txt", listed.Filename);
            Assert.Equal(7, listed.Size);
            Assert.Equal("second!", Encoding.UTF8.GetString(repository.GetAttachmentData(attachment)));
        }

        [Fact]
        public void SaveAttachmentFileReplacesTheDataFromTheFile()
        {
            Connection connection = new Connection();
            AttachmentItem attachment = Save(connection, "a.bin", "old");
            // The file name carries the attachment id, so separate runs do not share the file. The
            // file is deleted right after the call, so the later reads must come from the
            // database.
            string file = Path.Combine(Path.GetTempPath(), "report-" + attachment.ID + ".pdf");
            File.WriteAllBytes(file, new byte[] { 0, 1, 2, 255, 254 });
            try
            {
                repository.SaveAttachmentFile(attachment, file);
            }
            finally
            {
                File.Delete(file);
            }

            // Bytes 0, 255 and 254 come back unchanged, so the data round trips as binary, and
            // Filename becomes the file's name.
            Assert.Equal(new byte[] { 0, 1, 2, 255, 254 }, repository.GetAttachmentData(attachment));
            Assert.Equal(Path.GetFileName(file), Assert.Single(repository.GetAttachments(connection)).Filename);
        }

        [Fact]
        public void PrivateAttachmentsAreFoundByTypeAndSubType()
        {
            Connection connection = new Connection();
            Save(connection, "public.txt", "shown");
            // Each private attachment carries its kind in PrivateSubType, as the storage value of
            // PrivateAttachmentType.
            AttachmentItem icon = Save(connection, "icon.png", "icon", true, AttachmentTypeConverter.ToStorageValue(PrivateAttachmentType.Icon));
            AttachmentItem image = Save(connection, "image.png", "image", true, AttachmentTypeConverter.ToStorageValue(PrivateAttachmentType.Image));

            Assert.Equal(icon.ID, repository.GetPrivateAttachment(connection.ID.ToString(), PrivateAttachmentType.Icon).ID);
            // A kind that was never saved gives null.
            Assert.Null(repository.GetPrivateAttachment(connection.ID.ToString(), PrivateAttachmentType.Document));
            Assert.Equal(image.ID, Assert.Single(repository.GetPrivateAttachments(connection, PrivateAttachmentType.Image)).ID);
            // GetFirstAttachment matches on a sub type given as text. "Icon" finds the icon, and
            // "Other" gives null.
            Assert.Equal(icon.ID, repository.GetFirstAttachment(connection, "Icon").ID);
            Assert.Null(repository.GetFirstAttachment(connection, "Other"));
            // GetAttachments leaves private attachments out and returns only the public one.
            Assert.Equal("public.txt", Assert.Single(repository.GetAttachments(connection)).Filename);
        }

        [Fact]
        public void DeleteRemovesOneThenAllOfAConnection()
        {
            Connection connection = new Connection();
            Connection other = new Connection();
            AttachmentItem first = Save(connection, "1.txt", "1");
            Save(connection, "2.txt", "2");
            Save(other, "3.txt", "3");

            repository.DeleteAttachment(first);
            Assert.Equal("2.txt", Assert.Single(repository.GetAttachments(connection)).Filename);
            // GetAttachmentData returns null once the row is gone.
            Assert.Null(repository.GetAttachmentData(first));

            using (MySqlConnection database = new MySqlConnection(server.ConnectionString))
            {
                database.Open();
                using (MySqlTransaction transaction = database.BeginTransaction())
                {
                    // The delete runs inside a transaction that is then rolled back, so the
                    // remaining attachment is still listed afterwards.
                    repository.DeleteConnectionAttachments(connection, transaction);
                    transaction.Rollback();
                }
            }
            Assert.Single(repository.GetAttachments(connection));

            // With a null transaction, the delete takes effect on its own. Only this connection's
            // attachments go, and the other connection keeps its one.
            repository.DeleteConnectionAttachments(connection, null);
            Assert.Empty(repository.GetAttachments(connection));
            Assert.Single(repository.GetAttachments(other));
        }

        [Fact]
        public void SetDocumentFileStoresTheFileUnderTheEntryOfTheCurrentDataSource()
        {
            MySQLConnectionDataSource source = server.DataSource();
            // DataSourceManager.Current is static. The ConnectionHelpers collection keeps tests
            // that set it from running at the same time.
            DataSourceManager.Current = source;
            Connection document = new Connection { Name = "manual", ConnectionType = ConnectionType.Document };
            string file = Path.Combine(Path.GetTempPath(), "manual-" + document.ID + ".pdf");
            byte[] bytes = { 37, 80, 68, 70, 0, 255 };
            File.WriteAllBytes(file, bytes);
            try
            {
                ConnectionHelpers.SetDocumentFile(document, file);
            }
            finally
            {
                File.Delete(file);
            }

            // The document file is stored as a private attachment of the entry, found as its first
            // attachment with an empty sub type, and its bytes are compared whole.
            AttachmentItem attachment = source.Attachment.GetFirstAttachment(document, "");
            Assert.Equal(Path.GetFileName(file), attachment.Filename);
            Assert.True(attachment.IsPrivate);
            Assert.Equal(bytes, source.Attachment.GetAttachmentData(attachment));
        }

        [Fact]
        public void NullAttachmentOrConnectionIsLeftAlone()
        {
            // Each method returns without throwing on null, and the getters return null rather
            // than an empty list.
            repository.SaveAttachment(null, "a.txt", new byte[1]);
            repository.UpdateAttachment(null);
            repository.DeleteAttachment(null);
            Assert.Null(repository.GetAttachmentData(null));
            Assert.Null(repository.GetAttachments(null));
            Assert.Null(repository.GetPrivateAttachments(null, PrivateAttachmentType.Icon));
            Assert.Null(repository.GetFirstAttachment(null, "Icon"));
        }
    }
}

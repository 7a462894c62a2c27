/*
 * Stores, reads and deletes connection attachments in a relational database reached through the
 * parent DataAccess object. Each method builds an IDbDataParameter array and fetches its SQL text
 * and parameter names from LocalizedStrings by numeric key. It then runs the statement through
 * ExecuteNonQuery, ExecuteScalar or GetDataTable. Attachment metadata is stored as a
 * JSON-serialized AttachmentItem, while file bytes go through PackData on write and UnpackData on
 * read. The list queries share LoadAttachments, which turns each row into an item via
 * CreateAttachment. SaveAttachment asks AttachmentExists first, and the answer picks which of two
 * statements it runs.
 */
using System;
using System.Data;

namespace App.RemoteConnections
{
    public class AttachmentRepository : AttachmentRepositoryBase
    {
        /// <summary>
        /// The cast uses 'as', so Database is null when Parent is not a DataAccess, and every
        /// method below would then throw NullReferenceException on its first call.
        /// </summary>
        protected DataAccess Database { get => this.Parent as DataAccess; }

        /// <summary>
        /// A null attachment is ignored. Otherwise the row is matched by the attachment's ID, using
        /// the same ID parameter key as GetAttachmentData, SaveAttachment and UpdateAttachment.
        /// </summary>
        public override void DeleteAttachment(Daldevel.RemoteDesktopManager.Business.AttachmentItem attachment)
        {
            if (attachment != null)
            {
                {
                    IDbDataParameter[] parameters = new IDbDataParameter[] { this.Database.CreateParameter(LocalizedStrings.GetString(79372), this.Database.ToDbValue(attachment.ID)) };
                    this.Database.ExecuteNonQuery(LocalizedStrings.GetString(560245), parameters);
                }
            }

        }

        /// <summary>
        /// Removes every attachment tied to the connection's ID inside the caller's transaction.
        /// The transaction is cast with 'as', so an object that is not an IDbTransaction reaches
        /// ExecuteNonQuery as null.
        /// </summary>
        public override void DeleteConnectionAttachments(Daldevel.RemoteDesktopManager.Business.Connection connection, Object transaction)
        {
            {
                IDbDataParameter[] parameters = new IDbDataParameter[] { this.Database.CreateParameter(LocalizedStrings.GetString(127166), this.Database.ToDbValue(connection.ID)) };
                this.Database.ExecuteNonQuery(LocalizedStrings.GetString(560312), transaction as IDbTransaction, parameters, -1);
            }
        }

        /// <summary>
        /// Returns null for a null connection. Otherwise it returns the list built by
        /// LoadAttachments, which may be empty but is never null.
        /// </summary>
        public override ItemList<Daldevel.RemoteDesktopManager.Business.AttachmentItem> GetAttachments(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            if (connection != null)
            {
                {
                    IDbDataParameter[] parameters = new IDbDataParameter[] { this.Database.CreateParameter(LocalizedStrings.GetString(127166), this.Database.ToDbValue(connection.ID)) };
                    return this.LoadAttachments(LocalizedStrings.GetString(560399), parameters);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the stored bytes as a single scalar. It returns null when the attachment is null
        /// or the query yields no data. Otherwise UnpackData, the read-side counterpart of PackData
        /// in the save methods, turns the bytes back into the caller's data.
        /// </summary>
        public override byte[] GetAttachmentData(Daldevel.RemoteDesktopManager.Business.AttachmentItem attachment)
        {
            if (attachment != null)
            {
                {
                    IDbDataParameter[] parameters = new IDbDataParameter[] { this.Database.CreateParameter(LocalizedStrings.GetString(79372), this.Database.ToDbValue(attachment.ID)) };
                    byte[] data = this.Database.ExecuteScalar<byte[]>(LocalizedStrings.GetString(560567), parameters);
                    if (data != null)
                    {
                        return this.UnpackData(attachment, data);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on the raw connection id string and the private type converted by
        /// AttachmentTypeConverter.ToStorageValue. The item is rebuilt only from the stored JSON,
        /// so SecurityGroup here comes from the JSON rather than from the separate column that
        /// CreateAttachment reads.
        /// </summary>
        public override Daldevel.RemoteDesktopManager.Business.AttachmentItem GetPrivateAttachment(string connectionId, Daldevel.RemoteDesktopManager.PrivateAttachmentType privateType)
        {
            {
                IDbDataParameter[] parameters = new IDbDataParameter[] { this.Database.CreateParameter(LocalizedStrings.GetString(127166), this.Database.ToDbValue(connectionId)), this.Database.CreateParameter(LocalizedStrings.GetString(127442), AttachmentTypeConverter.ToStorageValue(privateType)) };
                    string json = this.Database.ExecuteScalar<string>(LocalizedStrings.GetString(560680), parameters);
                    if (!string.IsNullOrEmpty(json))
                    {
                        return JsonSerializer.Deserialize<Daldevel.RemoteDesktopManager.Business.AttachmentItem>(json, false);
                    }
            }

            return null;
        }

        /// <summary>
        /// Sends the same parameter pair as GetPrivateAttachment but returns every matching row as
        /// a list. A null connection yields null instead of an empty list.
        /// </summary>
        public override ItemList<Daldevel.RemoteDesktopManager.Business.AttachmentItem> GetPrivateAttachments(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.PrivateAttachmentType privateType)
        {
            if (connection != null)
            {
                {
                    IDbDataParameter[] parameters = new IDbDataParameter[] { this.Database.CreateParameter(LocalizedStrings.GetString(127166), this.Database.ToDbValue(connection.ID)), this.Database.CreateParameter(LocalizedStrings.GetString(127442), AttachmentTypeConverter.ToStorageValue(privateType)) };
                    return this.LoadAttachments(LocalizedStrings.GetString(560928), parameters);
                }
            }

            return null;
        }

        /// <summary>
        /// privateSubType is passed as a plain string under the same parameter key that the other
        /// private lookups fill with a converted type. Only the first row is kept, in whatever
        /// order the query returns rows.
        /// </summary>
        public override Daldevel.RemoteDesktopManager.Business.AttachmentItem GetFirstAttachment(Daldevel.RemoteDesktopManager.Business.Connection connection, string privateSubType)
        {
            if (connection != null)
            {
                {
                    IDbDataParameter[] parameters = new IDbDataParameter[] { this.Database.CreateParameter(LocalizedStrings.GetString(127166), this.Database.ToDbValue(connection.ID)), this.Database.CreateParameter(LocalizedStrings.GetString(127442), privateSubType) };
                    ItemList<Daldevel.RemoteDesktopManager.Business.AttachmentItem> attachments = this.LoadAttachments(LocalizedStrings.GetString(561142), parameters);
                    // LoadAttachments never returns null, so Count can be read without a check. An
                    // empty result falls through to null.
                    if (attachments.Count != 0)
                    {
                        return attachments[0];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Inserts or updates a single attachment row, holding both metadata and packed data. data
        /// must not be null, because its Length is read.
        /// </summary>
        public override void SaveAttachment(Daldevel.RemoteDesktopManager.Business.AttachmentItem attachment, string fileName, byte[] data)
        {
            if (attachment != null)
            {
                bool exists = this.AttachmentExists(attachment.ID);
                if (!exists)
                {
                    // Creator and creation time are set only for a new row, so later saves keep
                    // the original values inside the JSON.
                    attachment.CreatedBy = CurrentUser.CurrentUserName;
                    attachment.CreationDateTime = DateTime.Now;
                }

                // Size records the unpacked length, while the packed length is stored separately
                // below.
                attachment.Size = data.Length;
                // Only the file name part is kept, so "C:\docs\a.txt" becomes "a.txt". A null or
                // empty fileName leaves the existing Filename untouched.
                if (!string.IsNullOrEmpty(fileName))
                {
                    attachment.Filename = System.IO.Path.GetFileName(fileName);
                }

                {
                    // The attachment is serialized after Size and Filename are set, so the stored
                    // JSON carries them. The row is always flagged Compressed, whatever PackData
                    // returned.
                    byte[] packedData = this.PackData(attachment, data);
                    IDbDataParameter[] parameters = new IDbDataParameter[] { this.Database.CreateParameter(LocalizedStrings.GetString(79372), attachment.ID), this.Database.CreateParameter(LocalizedStrings.GetString(127166), attachment.ConnectionID), this.Database.CreateParameter(LocalizedStrings.GetString(79583), JsonSerializer.Serialize(attachment)), this.Database.CreateParameter(LocalizedStrings.GetString(561430), DateTime.Now), this.Database.CreateParameter(LocalizedStrings.GetString(129342), CurrentUser.CurrentUserName), this.Database.CreateParameter(LocalizedStrings.GetString(561465), packedData), this.Database.CreateParameter(LocalizedStrings.GetString(561496), packedData.Length), this.Database.CreateParameter(LocalizedStrings.GetString(561515), Daldevel.RemoteDesktopManager.AttachmentFlags.Compressed), this.Database.CreateParameter(LocalizedStrings.GetString(80246), attachment.GroupName), this.Database.CreateParameter(LocalizedStrings.GetString(80138), attachment.SecurityGroup), this.Database.CreateParameter(LocalizedStrings.GetString(561528), attachment.IsPrivate), this.Database.CreateParameter(LocalizedStrings.GetString(561549), DataAccess.GuidToDbValue(attachment.HistoryID)), this.Database.CreateParameter(LocalizedStrings.GetString(127442), attachment.PrivateSubType) };
                    // If the row already exists, the update statement runs; it is the same key
                    // that SaveAttachmentFile uses. Otherwise the insert statement runs. For
                    // example, a new ID gives exists false, so the item gets a creator, a creation
                    // time and an insert.
                    this.Database.ExecuteNonQuery(LocalizedStrings.GetString(exists ? 562318 : 561570), parameters);
                }
            }

        }

        /// <summary>
        /// Rewrites metadata columns and the JSON for the row matched by ID, which is the last
        /// parameter. No data parameters are sent, so the stored bytes and their sizes stay as they
        /// were.
        /// </summary>
        public override void UpdateAttachment(Daldevel.RemoteDesktopManager.Business.AttachmentItem attachment)
        {
            if (attachment != null)
            {
                {
                    IDbDataParameter[] parameters = new IDbDataParameter[] { this.Database.CreateParameter(LocalizedStrings.GetString(127166), this.Database.ToDbValue(attachment.ConnectionID)), this.Database.CreateParameter(LocalizedStrings.GetString(79583), JsonSerializer.Serialize(attachment)), this.Database.CreateParameter(LocalizedStrings.GetString(561430), DateTime.Now), this.Database.CreateParameter(LocalizedStrings.GetString(129342), CurrentUser.CurrentUserName), this.Database.CreateParameter(LocalizedStrings.GetString(80246), attachment.GroupName), this.Database.CreateParameter(LocalizedStrings.GetString(80138), this.Database.ToDbValue(attachment.SecurityGroup)), this.Database.CreateParameter(LocalizedStrings.GetString(561528), attachment.IsPrivate), this.Database.CreateParameter(LocalizedStrings.GetString(561549), this.Database.ToDbValue(attachment.HistoryID)), this.Database.CreateParameter(LocalizedStrings.GetString(127442), attachment.PrivateSubType), this.Database.CreateParameter(LocalizedStrings.GetString(79372), this.Database.ToDbValue(attachment.ID)) };
                    this.Database.ExecuteNonQuery(LocalizedStrings.GetString(561986), parameters);
                }
            }

        }

        /// <summary>
        /// Reads the whole file from disk, packs it, and always runs the update statement, so it
        /// only changes a row that already exists. Unlike SaveAttachment, it never sets CreatedBy
        /// or CreationDateTime. Filename is the name part of filePath.
        /// </summary>
        public override void SaveAttachmentFile(Daldevel.RemoteDesktopManager.Business.AttachmentItem attachment, string filePath)
        {
            {
                byte[] data = Daldevel.Utils.FileUtils.ReadAllBytes(filePath);
                byte[] packedData = this.PackData(attachment, data);
                attachment.Size = data.Length;
                attachment.Filename = System.IO.Path.GetFileName(filePath);
                IDbDataParameter[] parameters = new IDbDataParameter[] { this.Database.CreateParameter(LocalizedStrings.GetString(127166), this.Database.ToDbValue(attachment.ConnectionID)), this.Database.CreateParameter(LocalizedStrings.GetString(79583), JsonSerializer.Serialize(attachment)), this.Database.CreateParameter(LocalizedStrings.GetString(561430), DateTime.Now), this.Database.CreateParameter(LocalizedStrings.GetString(561496), packedData.Length), this.Database.CreateParameter(LocalizedStrings.GetString(561515), Daldevel.RemoteDesktopManager.AttachmentFlags.Compressed), this.Database.CreateParameter(LocalizedStrings.GetString(129342), CurrentUser.CurrentUserName), this.Database.CreateParameter(LocalizedStrings.GetString(561465), packedData), this.Database.CreateParameter(LocalizedStrings.GetString(80246), attachment.GroupName), this.Database.CreateParameter(LocalizedStrings.GetString(80138), attachment.SecurityGroup), this.Database.CreateParameter(LocalizedStrings.GetString(561528), attachment.IsPrivate), this.Database.CreateParameter(LocalizedStrings.GetString(561549), this.Database.ToDbValue(attachment.HistoryID)), this.Database.CreateParameter(LocalizedStrings.GetString(127442), attachment.PrivateSubType), this.Database.CreateParameter(LocalizedStrings.GetString(79372), this.Database.ToDbValue(attachment.ID)) };
                this.Database.ExecuteNonQuery(LocalizedStrings.GetString(562318), parameters);
            }
        }

        /// <summary>
        /// Treats any count above zero as existing, so duplicate rows still count as one existing
        /// attachment. It is virtual so a subclass can replace the check.
        /// </summary>
        protected virtual bool AttachmentExists(System.Guid id)
        {
            {
                IDbDataParameter[] parameters = new IDbDataParameter[] { this.Database.CreateParameter(LocalizedStrings.GetString(78955), this.Database.ToDbValue(id)) };
                int result = this.Database.ExecuteScalar(LocalizedStrings.GetString(562736), parameters);
                return result > 0;
            }
        }

        /// <summary>
        /// Builds the item from the row's JSON column, then replaces SecurityGroup with the
        /// separate security group column. A null, DBNull or empty value there gives Guid.Empty,
        /// whatever the JSON held.
        /// </summary>
        private static Daldevel.RemoteDesktopManager.Business.AttachmentItem CreateAttachment(System.Data.DataRow row)
        {
            {
                Daldevel.RemoteDesktopManager.Business.AttachmentItem attachment = JsonSerializer.Deserialize<Daldevel.RemoteDesktopManager.Business.AttachmentItem>(row[LocalizedStrings.GetString(45649)].ToString(), false);
                Guid securityGroup = Guid.Empty;
                if (!Daldevel.Utils.DataSetUtils.IsNullOrDBNullOrEmpty(row[LocalizedStrings.GetString(81220)]))
                {
                    {
                        string securityGroupValue = row[LocalizedStrings.GetString(81220)].ToString();
                        securityGroup = Daldevel.Utils.ExtensionUtils.ToGuid(securityGroupValue);
                    }
                }

                attachment.SecurityGroup = securityGroup;
                return attachment;
            }
        }

        /// <summary>
        /// Fetches the whole result into a DataTable and maps each row through CreateAttachment in
        /// table order. The result is always a new list, empty when no rows match.
        /// </summary>
        private ItemList<Daldevel.RemoteDesktopManager.Business.AttachmentItem> LoadAttachments(string sql, IDbDataParameter[] parameters)
        {
            {
                System.Data.DataTable table = this.Database.GetDataTable(sql, parameters);
                ItemList<Daldevel.RemoteDesktopManager.Business.AttachmentItem> attachments = new ItemList<Daldevel.RemoteDesktopManager.Business.AttachmentItem>();
                {
                    foreach (System.Data.DataRow row in table.Rows)
                    {
                        attachments.Add(CreateAttachment(row));
                    }
                }

                return attachments;
            }
        }
    }
}

using SQLite;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.OpenSync.Database.Model
{
    [Table(TableName)]
    public class OpenSyncFileInfo
    {
        public const string TableName = "fileinfo";

        [Column("objectTypeName")]
        [NotNull]
        [Indexed(Name = "fileInfoPrimaryKey", Order = 1, Unique = true)]
        public string ObjectTypeName
        {
            get;
            set;
        }

        [Column("gguid")]
        [NotNull]
        [Indexed(Name = "fileInfoPrimaryKey", Order = 2, Unique = true)]
        public string Gguid
        {
            get;
            set;
        }

        [Column("id")]
        [NotNull]
        [Indexed(Name = "fileInfoPrimaryKey", Order = 3, Unique = true)]
        public string Id
        {
            get;
            set;
        }

        [Column("fileName")]
        public string FileName
        {
            get;
            set;
        }

        [Column("extension")]
        public string Extension
        {
            get;
            set;
        }

        [Column("status")]
        public OpenSyncFileInfoStatus Status
        {
            get;
            set;
        }

        /// <summary>
        /// A file already known on the server: it has a file name but no extension.
        /// </summary>
        public static OpenSyncFileInfo CreateExisting(ObjectTypeName objectTypeName, GUID gguid, DataObjectFileInfo fileInfo)
        {
            return new OpenSyncFileInfo
            {
                ObjectTypeName = objectTypeName,
                Gguid = gguid,
                Id = fileInfo.Id,
                FileName = fileInfo.FileName,
                Status = OpenSyncFileInfoStatus.Existing
            };
        }

        /// <summary>
        /// A local file waiting for upload: it has an extension but no file name.
        /// </summary>
        public static OpenSyncFileInfo CreatePendingUpload(ObjectTypeName objectTypeName, GUID gguid, string fileId, string extension)
        {
            return new OpenSyncFileInfo
            {
                ObjectTypeName = objectTypeName,
                Gguid = gguid,
                Id = fileId,
                Extension = extension,
                Status = OpenSyncFileInfoStatus.PendingUpload
            };
        }

        /// <summary>
        /// Only Id and FileName are carried over; extension and status stay in the table.
        /// </summary>
        public DataObjectFileInfo ToDataObjectFileInfo()
        {
            return new DataObjectFileInfo
            {
                Id = Id,
                FileName = FileName
            };
        }
    }
}

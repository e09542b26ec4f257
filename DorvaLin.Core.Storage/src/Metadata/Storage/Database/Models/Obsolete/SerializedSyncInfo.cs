/*
 * Old sync info row keyed by ObjectTypeName; the migration copies it into the SyncInfo type.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Models.Obsolete
{
    public class SerializedSyncInfo
    {
        [PrimaryKey] public string ObjectTypeName { get; set; }

        public string Content { get; set; }
    }
}

/*
 * Row shape of the old sync-info table, keyed by object type name.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Migration.ObsoleteModels
{
    public class SerializedSyncInfo
    {
        [PrimaryKey] public string ObjectTypeName { get; set; }
        public string Content { get; set; }
    }
}

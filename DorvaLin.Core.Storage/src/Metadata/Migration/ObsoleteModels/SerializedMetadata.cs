/*
 * Row shape of the old metadata table, keyed by a metadata key string.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Migration.ObsoleteModels
{
    public class SerializedMetaData : ISerializedMetaData
    {
        [PrimaryKey]
        public string MetaDataType { get; set; }
        public string Content { get; set; }
    }
}

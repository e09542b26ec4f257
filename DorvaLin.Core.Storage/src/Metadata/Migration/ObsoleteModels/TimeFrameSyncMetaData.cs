/*
 * Row shape of an old time-frame table: the object type name plus optional start and end values
 * stored as long.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Migration.ObsoleteModels
{
    public class TimeFrameSyncMetaData
    {
        [PrimaryKey]
        public string ObjectTypeName { get; set; }
        public long? StartDate { get; set; }
        public long? EndDate { get; set; }
    }
}

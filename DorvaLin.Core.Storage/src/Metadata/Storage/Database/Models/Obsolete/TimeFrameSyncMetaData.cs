/*
 * Old row keyed by ObjectTypeName, holding nullable long StartDate and EndDate values that may
 * each be absent.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Models.Obsolete
{
    public class TimeFrameSyncMetaData
    {
        [PrimaryKey] public string ObjectTypeName { get; set; }

        public long? StartDate { get; set; }
        public long? EndDate { get; set; }
    }
}

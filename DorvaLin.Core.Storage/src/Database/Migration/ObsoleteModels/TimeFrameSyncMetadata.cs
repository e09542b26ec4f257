/*
 * Table row with nullable start and end dates, keyed by object type name, kept with the old models
 * in the migration namespace.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Database.Migration.ObsoleteModels
{
  public class TimeFrameSyncMetaData
  {
    [PrimaryKey]
    public string ObjectTypeName { get; set; }
    public long? StartDate { get; set; }
    public long? EndDate { get; set; }
  }
}

/*
 * Row of the old sync info table, keyed by object type name, moved and dropped by the single-table
 * migration.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Database.Migration.ObsoleteModels
{
  public class SerializedSyncInfo
  {
    [PrimaryKey]
    public string ObjectTypeName { get; set; }
    public string Content { get; set; }
  }
}

/*
 * Row of the old schema table, keyed by object type, moved and dropped by the single-table
 * migration.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Database.Migration.ObsoleteModels
{
  public class SerializedSchema
  {
    [PrimaryKey]
    public string ObjectType { get; set; }
    public string Content { get; set; }
  }
}

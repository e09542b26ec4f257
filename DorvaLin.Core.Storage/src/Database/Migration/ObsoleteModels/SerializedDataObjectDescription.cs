/*
 * Row of the old description table, keyed by object type. ToSingleMetainformationTableMigration
 * moves it into the metadata table and drops it.
 */
using SQLite;
using DorvaLin.Core.Storage.Database.Interface;

namespace DorvaLin.Core.Storage.Database.Migration.ObsoleteModels
{
  public class SerializedDataObjectDescription
  {
    [PrimaryKey]
    public string ObjectType { get; set; }
    public string Content { get; set; }
  }
}

/*
 * Clears the ETag of the apps metadata row with an empty subtype and keeps its content. When no
 * such row exists, nothing changes. It starts at version 11, where the single-table migration
 * ends.
 */
using System.Linq;
using DorvaLin.Core.Storage.Database.Model;

namespace DorvaLin.Core.Storage.Database.Migration
{
  public class InvalidateAppsJsonMigration : MetadataDatabaseMigration
  {
    public override int From => 11;

    protected override void Migration( SQLite.SQLiteConnection connection )
    {
      var appsMetadata = connection.Table<MetadataInformation>().SingleOrDefault(info => info.Type == MetadataType.Apps && info.SubType == "");
      if (appsMetadata == null)
        return;

      appsMetadata.ETag = null;
      // The row has no declared primary key, so the replace is resolved through the unique
      // type/subtype index and overwrites the existing row.
      connection.InsertOrReplace(appsMetadata);
    }
  }
}

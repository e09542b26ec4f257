/*
 * Applies from version 14. It finds the GeneralSettings row of type Settings and replaces its ETag
 * with a fixed marker value. If there is no such row, nothing is changed.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Migration
{
    using Metadata = DorvaLin.Core.Storage.Metadata.Models;

    public class RefreshGeneralSettingsMigration : MetadataDatabaseMigration
    {
        public override int From => 14;

        protected override void Migration(SQLiteConnection connection)
        {
            var metadataInformation = connection.Table<Metadata.MetadataInformation>()
                .FirstOrDefault(info => info.Type == Metadata.MetadataType.Settings && info.SubType == "GeneralSettings");
            if (metadataInformation == null)
            {
                return;
            }
            metadataInformation.ETag = "to_be_refreshed";
            // InsertOrReplace writes the edited row back over the row it was read from.
            connection.InsertOrReplace(metadataInformation);
        }
    }
}

/*
 * Marks the Settings row with SubType GeneralSettings by setting its ETag to a fixed value and
 * keeps its content, declaring 14 as its From version.
 */
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Migration
{
    public class RefreshGeneralSettingsMigration : MetadataDatabaseMigration
    {
        public override int From => 14;

        private protected override void Migration(IDatabaseTransaction transaction)
        {
            var generalSettingsInformation =
                transaction.QueryFirstOrDefault<MetadataInformation>(
                    info => info.Type == MetadataType.Settings && info.SubType == "GeneralSettings");

            if (generalSettingsInformation == null)
            {
                return;
            }

            // This literal equals MetadataInformation.ToBeRefreshedEtagValue. If no
            // GeneralSettings row exists, the early return above leaves the database unchanged.
            generalSettingsInformation.ETag = "to_be_refreshed";

            transaction.InsertOrReplace(generalSettingsInformation);
        }
    }
}

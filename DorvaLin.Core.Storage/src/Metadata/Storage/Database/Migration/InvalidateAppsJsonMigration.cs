/*
 * Clears the stored ETag of the CraftyApps metadata row whose SubType is empty and keeps its
 * content, declaring 11 as its From version.
 */
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Migration
{
    public class InvalidateAppsJsonMigration : MetadataDatabaseMigration
    {
        public override int From => 11;

        private protected override void Migration(IDatabaseTransaction transaction)
        {
            var appsJsonInformation =
                transaction.QueryFirstOrDefault<MetadataInformation>(
                    info => info.Type == MetadataType.CraftyApps && info.SubType == "");

            if (appsJsonInformation == null)
            {
                return;
            }

            // The row is written back with a null ETag; if no such row exists, the early return
            // leaves the database unchanged.
            appsJsonInformation.ETag = null;

            transaction.InsertOrReplace(appsJsonInformation);
        }
    }
}

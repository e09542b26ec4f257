/*
 * Deletes every metadata row whose Type is CraftyApps, whatever its SubType, including the row
 * InvalidateAppsJsonMigration edits; From is 13.
 */
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Migration
{
    public class RemoveAppsJsonMigration : MetadataDatabaseMigration
    {
        public override int From => 13;

        private protected override void Migration(IDatabaseTransaction transaction)
        {
            transaction.Delete<MetadataInformation>(
                entry => entry.Type == MetadataType.CraftyApps);
        }
    }
}

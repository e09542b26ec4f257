/*
 * Deletes every metadata row whose Type is ServerProperty, whatever its SubType. The sealed
 * migration declares 12 as its From version, set through an auto-property initializer.
 */
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Migration
{
    public sealed class RemoveServerPropertyMetaDataMigration : MetadataDatabaseMigration
    {
        private protected override void Migration(IDatabaseTransaction transaction)
        {
            transaction.Delete<MetadataInformation>(
                metaEntry => metaEntry.Type == MetadataType.ServerProperty);
        }

        public override int From { get; } = 12;
    }
}

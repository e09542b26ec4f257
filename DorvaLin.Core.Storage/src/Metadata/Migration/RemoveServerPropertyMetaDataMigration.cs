/*
 * Applies from version 12 and deletes every MetadataInformation row of type ServerProperty. Rows
 * of all other types stay as they are.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Migration
{
    using Metadata = DorvaLin.Core.Storage.Metadata.Models;

    public sealed class RemoveServerPropertyMetaDataMigration : MetadataDatabaseMigration
    {
        public override int From { get; } = 12;

        protected override void Migration(SQLiteConnection connection)
        {
            connection.Table<Metadata.MetadataInformation>().Delete(metaEntry => metaEntry.Type == Metadata.MetadataType.ServerProperty);
        }
    }
}

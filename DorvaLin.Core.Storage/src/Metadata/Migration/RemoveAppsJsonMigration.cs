/*
 * Applies from version 13 and deletes every MetadataInformation row of type Apps. No rows are kept
 * for that type.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Migration
{
    using Metadata = DorvaLin.Core.Storage.Metadata.Models;

    public class RemoveAppsJsonMigration : MetadataDatabaseMigration
    {
        public override int From => 13;

        protected override void Migration(SQLiteConnection connection)
        {
            connection.Table<Metadata.MetadataInformation>().Delete(entry => entry.Type == Metadata.MetadataType.Apps);
        }
    }
}

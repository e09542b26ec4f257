/*
 * Migration that removes the obsolete files table mapped by FileInformation, declaring 15 as its
 * From version among the metadata migrations.
 */
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models.Obsolete;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Migration
{
    public class DropFileInformationTableMigration : MetadataDatabaseMigration
    {
        public override int From => 15;

        private protected override void Migration(IDatabaseTransaction transaction)
        {
            transaction.DropTable<FileInformation>();
        }
    }
}

/*
 * Base for the metadata migrations that keeps the schema version in the DatabaseInternal table. It
 * reads the version as 0 when no row exists and writes it back as one row.
 */
using DorvaLin.Core.Storage.Common.Migration;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Migration
{
    public abstract class MetadataDatabaseMigration : DatabaseMigrationBase
    {
        private protected override int GetCurrentDatabaseVersion(IDatabaseTransaction transaction)
        {
            return transaction.QueryFirstOrDefault<DatabaseInternal>()?.Version ?? 0;
        }

        private protected override void SetDatabaseVersion(IDatabaseTransaction transaction, int to)
        {
            // DatabaseInternal's Id defaults to 1, so every write uses the same primary key and
            // InsertOrReplace overwrites the previous version instead of adding a row.
            var internalVersionEntry = new DatabaseInternal
            {
                Version = to
            };

            transaction.InsertOrReplace(internalVersionEntry);
        }
    }
}

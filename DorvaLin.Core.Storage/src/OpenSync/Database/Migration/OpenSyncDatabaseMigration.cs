/*
 * Serves as the base for OpenSync migrations and stores the schema version as text under the
 * metadata key "databaseVersion". Both version accessors are sealed, so every subclass reads and
 * writes the version the same way.
 */
using DorvaLin.Core.Storage.Common.Migration;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Model;

namespace DorvaLin.Core.Storage.OpenSync.Database.Migration
{
    public abstract class OpenSyncDatabaseMigration : DatabaseMigrationBase
    {
        private protected sealed override int GetCurrentDatabaseVersion(IDatabaseTransaction transaction)
        {
            var databaseVersionMetadataMaybe = transaction.QueryFirstOrDefault<OpenSyncMetadata>(metadata => metadata.Key == "databaseVersion");

            // A missing row reads as "0", so a fresh database counts as version 0. A value that is
            // not numeric makes int.Parse throw.
            return int.Parse(databaseVersionMetadataMaybe?.Value ?? "0");
        }

        /// <summary>
        /// InsertOrReplace overwrites the single keyed row, so version 2 is stored as "2".
        /// </summary>
        private protected sealed override void SetDatabaseVersion(IDatabaseTransaction transaction, int currentVersion)
        {
            transaction.InsertOrReplace(new OpenSyncMetadata
            {
                Key = "databaseVersion",
                Value = currentVersion.ToString()
            });
        }
    }
}

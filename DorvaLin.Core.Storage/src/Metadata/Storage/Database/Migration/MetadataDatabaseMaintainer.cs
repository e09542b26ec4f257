/*
 * Maintains the metadata database. It registers the six metadata migrations and creates the
 * DatabaseInternal and MetadataInformation tables. It reads the schema version from the
 * DatabaseInternal row and leaves the remaining hooks empty. ResetAsync drops the stored tables in
 * one transaction and then hands the emptied database to MaintainAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Migration;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Migration
{
    public class MetadataDatabaseMaintainer : DatabaseMaintainerBase,
        IMetadataDatabaseMaintainer
    {
        public MetadataDatabaseMaintainer()
        {
            // A HashSet gives no guaranteed enumeration order, so the listing here does not
            // sequence anything. Each migration states its own version instead, and across the six
            // the From values are 0, 11, 12, 13, 14 and 15.
            DatabaseMigrations =
                new HashSet<DatabaseMigrationBase>
                {
                    new ToSingleMetainformationTableMigration(),
                    new InvalidateAppsJsonMigration(),
                    new RemoveServerPropertyMetaDataMigration(),
                    new RemoveAppsJsonMigration(),
                    new RefreshGeneralSettingsMigration(),
                    new DropFileInformationTableMigration()
                };
        }

        protected override Task PreMaintenanceActions()
        {
            // There is no preparation step, so this returns a task that has already completed.
            return Task.FromResult(0);
        }

        private protected override void CreateTables(IDatabaseTransaction transaction)
        {
            transaction.CreateTable<DatabaseInternal>();
            transaction.CreateTable<MetadataInformation>();
        }

        private protected override void InsertDefaultValues(IDatabaseTransaction transaction)
        {
        }

        private protected override void PostMigrationActions(IDatabaseTransaction transaction)
        {
        }

        private protected override int GetCurrentDatabaseVersion(IDatabaseTransaction transaction)
        {
            // A missing row yields 0, which equals the unset From of
            // ToSingleMetainformationTableMigration. MetadataDatabaseMigration reads the version
            // the same way, so the two must stay in step.
            return transaction.QueryFirstOrDefault<DatabaseInternal>()?.Version ?? 0;
        }

        public override async Task ResetAsync(IDatabaseConnection connection)
        {
            // The three drops share the single transaction passed to RunInTransactionAsync.
            // Dropping DatabaseInternal discards the stored version along with the data, and
            // MaintainAsync is awaited only after the drops finish.
            await connection.RunInTransactionAsync(transaction =>
                {
                    transaction.DropTable<DatabaseInternal>();
                    transaction.DropTable<SerializedCredentials>();
                    transaction.DropTable<MetadataInformation>();
                }
            );

            await MaintainAsync(connection);
        }
    }
}

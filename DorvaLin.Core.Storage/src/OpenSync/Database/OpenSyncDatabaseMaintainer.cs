/*
 * Maintains the open sync database schema through the hooks of DatabaseMaintainerBase. It
 * registers two migrations and creates the tables, an index and a full-text search table. It seeds
 * a syncId and reads the schema version from the metadata table. PreMaintenanceActions locates the
 * old metadata database, and PostMigrationActions copies its data objects inside the maintenance
 * transaction. That copy finds data only if PreMaintenanceActions has completed first. ResetAsync
 * drops every table in one transaction, then runs maintenance again to rebuild them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.Storage.Common.Migration;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.OpenSync.Database.Migration;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using DorvaLin.Core.Storage.OpenSync.Database.Serialization;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
	/// <inheritdoc cref="IOpenSyncDatabaseMaintainer" />
	public sealed class OpenSyncDatabaseMaintainer : DatabaseMaintainerBase, IOpenSyncDatabaseMaintainer
	{
        /// <summary>
        /// Holds the old database path between the pre-maintenance and post-migration hooks.
        /// </summary>
        private readonly OpenSyncDataObjectStorageMigrator _dataObjectStorageMigrator;

        /// <inheritdoc />
        public OpenSyncDatabaseMaintainer(IStorageItemRepository storageItemRepository, IDateTimeInfoProvider timeProvider, OfflineDataObjectUtil dataObjectUtil)
        {
            DatabaseMigrations = new HashSet<DatabaseMigrationBase> { new DependentDataObjectParentGuidMigration(dataObjectUtil), 
                new SearchTableIdColumnMigration() };
            _dataObjectStorageMigrator = new OpenSyncDataObjectStorageMigrator(storageItemRepository, timeProvider, dataObjectUtil);
        }

        /// <inheritdoc />
        public async override Task ResetAsync(IDatabaseConnection connection)
        {
            await connection.RunInTransactionAsync(
                transaction =>
                {
                    // All eight model tables are dropped together, so a failure rolls the whole
                    // reset back.
                    transaction.DropTable<OpenSyncDataObject>();
                    transaction.DropTable<OpenSyncMetadata>();
                    transaction.DropTable<OpenSyncLink>();
                    transaction.DropTable<OpenSyncFileInfo>();
                    transaction.DropTable<OpenSyncSearchDataObject>();
                    transaction.DropTable<OpenSyncView>();
                    transaction.DropTable<OpenSyncSalesList>();
                    transaction.DropTable<OpenSyncSalesListItem>();
                }
            ).ConfigureAwait(continueOnCapturedContext: false);

            // Maintenance after the drop finds an empty metadata table, so
            // GetCurrentDatabaseVersion reports version 0.
            await MaintainAsync(connection).ConfigureAwait(continueOnCapturedContext: false);
        }
        
        /// <inheritdoc />
        protected async override Task PreMaintenanceActions()
        {
            await _dataObjectStorageMigrator.Initialize().ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <inheritdoc />
        private protected override void PostMigrationActions(IDatabaseTransaction transaction)
        {
            _dataObjectStorageMigrator.MoveExistingDataIntoOpenSyncDatabase(transaction);
        }

        /// <inheritdoc />
        private protected override void CreateTables(IDatabaseTransaction transaction)
        {
            transaction.CreateTable<OpenSyncMetadata>();
            transaction.CreateTable<OpenSyncDataObject>();
            // Composite index on dataobject. Because changeType is its leading column, it serves
            // filters on changeType alone or on changeType with objectTypeName.
            transaction.CreateIndex("changesByType", "dataobject", "changeType", "objectTypeName");
            transaction.CreateTable<OpenSyncLink>();
            transaction.CreateTable<OpenSyncFileInfo>();
            transaction.CreateTable<OpenSyncView>();
            transaction.CreateTable<OpenSyncSalesList>();
            transaction.CreateTable<OpenSyncSalesListItem>();
            CreateSearchTable(transaction);
        }

        private static void CreateSearchTable(IDatabaseTransaction transaction)
        {
            //tokenize=unicode61
            //prefix="2,4"
            transaction.Execute("CREATE VIRTUAL TABLE IF NOT EXISTS dataobject_search USING fts4(id, searchFields, notindexed=id, tokenize=unicode61,prefix=\"2,4\");");
        }

        /// <inheritdoc />
        private protected override void InsertDefaultValues(IDatabaseTransaction transaction)
        {
            // A new GUID is written only when the syncId entry is missing or blank, so an existing
            // id survives every later maintenance run.
            if (string.IsNullOrWhiteSpace(transaction.QueryFirstOrDefault<OpenSyncMetadata>(metadata => metadata.Key == "syncId")?.Value))
            {
                transaction.Insert(new OpenSyncMetadata { Key = "syncId", Value = System.Guid.NewGuid().ToString() });
            }
        }

        /// <inheritdoc />
        private protected override int GetCurrentDatabaseVersion(IDatabaseTransaction transaction)
        {
            // A missing entry counts as version 0. A value that is not an integer makes int.Parse
            // throw a FormatException.
            return int.Parse(transaction.QueryFirstOrDefault<OpenSyncMetadata>(metadata => metadata.Key == "databaseVersion")?.Value ?? "0");
        }
    }
}

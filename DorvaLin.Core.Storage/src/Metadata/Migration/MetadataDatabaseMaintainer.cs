/*
 * Keeps the metadata SQLite database at the current schema by filling in the hooks of
 * DatabaseMaintainerBase. It registers five migrations, creates three tables and reads the schema
 * version from the DatabaseInternal table. Its seeding, pre-maintenance and post-migration hooks
 * do nothing. ResetAsync drops the tables in one transaction and then runs MaintainAsync on the
 * same connection, so the tables are built again through the normal maintenance path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Migration;
using SQLite;
using DorvaLin.Core.Storage.Common.SQLite;

namespace DorvaLin.Core.Storage.Metadata.Migration
{
    using Metadata = DorvaLin.Core.Storage.Metadata.Models;

    public class MetadataDatabaseMaintainer : DatabaseMaintainerBase, IMetadataDatabaseMaintainer
    {
        public MetadataDatabaseMaintainer()
        {
            // A set has no defined order, so these entries are matched to the stored version
            // through their own From and To values, not by where they appear here.
            DatabaseMigrations = new HashSet<DatabaseMigrationBase>
            {
                new ToSingleMetainformationTableMigration(),
                new InvalidateAppsJsonMigration(),
                new RemoveServerPropertyMetaDataMigration(),
                new RemoveAppsJsonMigration(),
                new RefreshGeneralSettingsMigration()
            };
        }

        protected override Task PreMaintenanceActions()
        {
            // Nothing to do
            return Task.FromResult(0);
        }

        protected override void CreateTables(SQLiteConnection connection)
        {
            connection.CreateTable<Metadata.DatabaseInternal>();
            connection.CreateTable<Metadata.MetadataInformation>();
            connection.CreateTable<Metadata.FileInformation>();
        }

        protected override void InsertDefaultValues(SQLiteConnection connection)
        {
            // Nothing to do
        }

        protected override void PostMigrationActions(SQLiteConnection connection)
        {
            // Nothing to do
        }

        protected override int GetCurrentDatabaseVersion(SQLiteConnection connection)
        {
            // An empty table gives version 0, which marks a database that has not been versioned
            // yet. SingleOrDefault throws if the table holds more than one row.
            return connection.Table<Metadata.DatabaseInternal>().SingleOrDefault()?.Version ?? 0;
        }

        public override async Task ResetAsync(ISQLiteConnectionWrapper connection)
        {
            await connection.RunInTransactionAsync(transaction =>
            {
                transaction.DropTable<Metadata.DatabaseInternal>();
                // The credentials table is dropped as well, but CreateTables does not recreate it,
                // so a reset also removes any stored credentials.
                transaction.DropTable<Metadata.SerializedCredentials>();
                transaction.DropTable<Metadata.MetadataInformation>();
                transaction.DropTable<Metadata.FileInformation>();
            });

            // After the drop, DatabaseInternal is gone, so maintenance sees the database as
            // unversioned and builds it again from scratch.
            await MaintainAsync(connection);
        }
    }
}

/*
 * Runs database setup and schema migration for a derived maintainer. MaintainAsync runs the
 * derived pre-maintenance step outside any transaction. It then runs one transaction that creates
 * tables, inserts defaults, applies pending migrations and runs the post-migration step, in that
 * order. So the version read before migrating already sees the tables and defaults in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Databases;

namespace DorvaLin.Core.Storage.Common.Migration
{
    public abstract class DatabaseMaintainerBase : IDatabaseMaintainer
    {
        protected abstract Task PreMaintenanceActions();
        /// <summary>
        /// Only derived classes can fill this set, since it is protected. Each migration carries
        /// From and To versions.
        /// </summary>
        protected HashSet<DatabaseMigrationBase> DatabaseMigrations = new HashSet<DatabaseMigrationBase>();
        public abstract Task ResetAsync(IDatabaseConnection connection);

        /// <summary>
        /// Creates required tables.
        /// </summary>
        private protected abstract void CreateTables(IDatabaseTransaction transaction);
        private protected abstract void InsertDefaultValues(IDatabaseTransaction transaction);
        private protected abstract void PostMigrationActions(IDatabaseTransaction transaction);
        private protected abstract int GetCurrentDatabaseVersion(IDatabaseTransaction transaction);
        /// <summary>
        /// Code which is executed once on first use.
        /// </summary>
        public async Task MaintainAsync(IDatabaseConnection connection)
        {
            await PreMaintenanceActions();
            await connection.RunInTransactionAsync(SetUpDatabase);
        }

        private void SetUpDatabase(IDatabaseTransaction transaction)
        {
            CreateTables(transaction);
            InsertDefaultValues(transaction);
            MigrateDatabase(transaction);
            PostMigrationActions(transaction);
        }

        private void MigrateDatabase(IDatabaseTransaction transaction)
        {
            var currentVersion = GetCurrentDatabaseVersion(transaction);

            // A migration runs if its To is above the current version, and migrations run in
            // ascending From order. At version 3 with migrations 2→3, 3→4 and 4→5, only 3→4 and
            // then 4→5 run. The query is evaluated when the loop starts.
            var possibleMigrations = DatabaseMigrations
                .Where(migration => migration.To > currentVersion)
                .OrderBy(migration => migration.From);

            foreach (var migration in possibleMigrations)
            {
                migration.Execute(transaction);
            }
        }
    }
}

/*
 * Shared base for metadata migrations: it reads and writes the schema version as the single
 * DatabaseInternal row, the same row that MetadataDatabaseMaintainer reads.
 */
using System.Linq;
using DorvaLin.Core.Storage.Common.Migration;
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Migration
{
    using Metadata = DorvaLin.Core.Storage.Metadata.Models;

    public abstract class MetadataDatabaseMigration : DatabaseMigrationBase
    {
        protected override int GetCurrentDatabaseVersion(SQLiteConnection connection)
        {
            return connection.Table<Metadata.DatabaseInternal>().SingleOrDefault()?.Version ?? 0;
        }

        protected override void SetDatabaseVersion(SQLiteConnection connection, int to)
        {
            var table = new Metadata.DatabaseInternal { Version = to };
            // InsertOrReplace replaces any row that has the same primary key, so writing a new
            // version does not add a second row.
            connection.InsertOrReplace(table);
        }
    }
}

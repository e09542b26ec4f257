/*
 * Base for migrations of the metadata database. It keeps the schema version in the
 * DatabaseInternal table, and an empty table counts as version 0.
 */
using System;
using System.Linq;
using VelreRa.Logging;
using DorvaLin.Core.Storage.Common.Migration;
using DorvaLin.Core.Storage.Database.Model;

namespace DorvaLin.Core.Storage.Database.Migration
{
  public abstract class MetadataDatabaseMigration : DatabaseMigrationBase
  {
    protected override int GetCurrentDatabaseVersion( SQLite.SQLiteConnection connection )
    {
      return connection.Table<DatabaseInternal>().SingleOrDefault()?.Version ?? 0;
    }

    protected override void SetDatabaseVersion( SQLite.SQLiteConnection connection, int to )
    {
      // The row is built fresh with only Version set, so any other DatabaseInternal columns are
      // written with their defaults.
      var databaseInternal = new DatabaseInternal
      {
        Version = to
      };
      connection.InsertOrReplace( databaseInternal );
    }

  }
}

/*
 * Sets up the metadata SQLite database: it registers two schema migrations, creates three tables
 * and reads the stored schema version from the DatabaseInternal row. The pre-maintenance,
 * default-value and post-migration hooks do nothing here, so table creation and the migrations are
 * the only work it adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Migration;
using DorvaLin.Core.Storage.Database.Migration;
using DorvaLin.Core.Storage.Database.Model;

namespace DorvaLin.Core.Storage.Database
{
  public class MetadataDatabaseMaintainer : DatabaseMaintainerBase, IMetadataDatabaseMaintainer
  {
    public MetadataDatabaseMaintainer()
    {
      // Being a set, the collection holds each migration object once; the version each migration
      // declares is what orders it.
      DatabaseMigrations = new HashSet<DatabaseMigrationBase>
      {
        new ToSingleMetainformationTableMigration(),
        new InvalidateAppsJsonMigration()
      };
    }

    protected override Task PreMaintenanceActions()
    {
      return Task.FromResult(0);
    }

    protected override void CreateTables( SQLite.SQLiteConnection connection )
    {
      connection.CreateTable<DatabaseInternal>();
      connection.CreateTable<SerializedCredentials>();
      connection.CreateTable<MetadataInformation>();
    }

    protected override void InsertDefaultValues( SQLite.SQLiteConnection connection )
    {
    }

    protected override void PostMigrationActions( SQLite.SQLiteConnection connection )
    {
        }

    protected override int GetCurrentDatabaseVersion(SQLite.SQLiteConnection connection)
    {
      // An empty DatabaseInternal table yields version 0. More than one row makes SingleOrDefault
      // throw rather than pick one.
      return connection.Table<DatabaseInternal>().SingleOrDefault()?.Version ?? 0;
    }
  }
}

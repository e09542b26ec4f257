/*
 * Database migration that applies from version 11 and clears the ETag of the top-level apps
 * metadata row, keeping its stored content.
 */
using System.Linq;
using SQLite;
using DorvaLin.Core.Storage.Metadata.Models;

namespace DorvaLin.Core.Storage.Metadata.Migration
{
    public class InvalidateAppsJsonMigration : MetadataDatabaseMigration
    {
        public override int From
        {
            get { return 11; }
        }

        protected override void Migration(SQLiteConnection connection)
        {
            // The top-level entry has an empty SubType, and the unique type/subtype index allows
            // at most one such row, so this yields that row or null.
            var appsInformation = connection.Table<MetadataInformation>().SingleOrDefault(info => info.Type == MetadataType.Apps && info.SubType == "");
            if (appsInformation == null)
            {
                return;
            }
            appsInformation.ETag = null;
            connection.InsertOrReplace(appsInformation);
        }
    }
}

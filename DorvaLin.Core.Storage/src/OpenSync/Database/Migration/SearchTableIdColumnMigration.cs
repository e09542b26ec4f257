/*
 * Rebuilds the full-text table dataobject_search so that rows are keyed by one combined id instead
 * of a guid column. The data is copied out to a plain table, the table is dropped and recreated,
 * and the rows are copied back. Everything runs in the given transaction.
 */
using DorvaLin.Core.Storage.Databases;

namespace DorvaLin.Core.Storage.OpenSync.Database.Migration
{
    public class SearchTableIdColumnMigration : OpenSyncDatabaseMigration
    {
        public override int From { get; } = 1;

        private protected override void Migration(IDatabaseTransaction transaction)
        {
            var migrationNecessary = transaction.ExecuteScalar<int>("SELECT COUNT(*) AS CNTREC FROM pragma_table_info('dataobject_search') WHERE name='guid';") > 0;

            if (!migrationNecessary)
                return;

            transaction.Execute("CREATE TABLE IF NOT EXISTS dataobject_search_copy (id,searchFields);");
            
            // The id joins guid and type name with an underscore, so guid "abc" with type "X"
            // becomes "abc_X".
            transaction.Execute("INSERT INTO dataobject_search_copy (id, searchFields)SELECT guid || '_' || objecttypename, searchFields FROM dataobject_search;");
            
            transaction.Execute("DROP TABLE dataobject_search;");
            
            // The new table keeps id unindexed, so only searchFields is tokenized, and it keeps
            // extra prefix indexes for 2 and 4 characters.
            transaction.Execute("CREATE VIRTUAL TABLE dataobject_search USING fts4(id, searchFields, notindexed=id, tokenize=unicode61,prefix=\"2,4\");");
            
            transaction.Execute("INSERT INTO dataobject_search (id, searchFields)SELECT id, searchFields FROM dataobject_search_copy;");
            
            transaction.Execute("DROP TABLE dataobject_search_copy;");
        }
    }
}

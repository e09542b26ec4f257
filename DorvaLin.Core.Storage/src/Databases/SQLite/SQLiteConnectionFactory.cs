/*
 * Creates a new SQLite connection object for the given database path on every call to Create.
 */
namespace DorvaLin.Core.Storage.Databases.SQLite
{
    internal class SQLiteConnectionFactory : IDatabaseConnectionFactory
    {
        public IDatabaseConnection Create(string databasePath)
        {
            return new SQLiteDatabaseConnection(databasePath);
        }
    }
}

/*
 * Declares creating a connection for a database path given as a string.
 */
namespace DorvaLin.Core.Storage.Databases
{
    public interface IDatabaseConnectionFactory
    {
        IDatabaseConnection Create(string databasePath);
    }
}

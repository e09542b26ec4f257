/*
 * Declares asynchronous access to the metadata and OpenSync databases, and closing both.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Databases
{
    public interface IDatabaseRepository
    {
        Task<IDatabase> GetMetadataDatabaseAsync();
        Task<IDatabase> GetOpenSyncDatabaseAsync();
        Task CloseDatabasesAsync();
    }
}

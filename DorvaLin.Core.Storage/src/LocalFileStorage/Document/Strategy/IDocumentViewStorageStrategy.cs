/*
 * Finds and deletes the local file for a data object. The view variant adds ClearAsync, which
 * empties its whole store.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy
{
    public interface IDocumentStorageStrategy
    {
        ICrossPlatformFile GetFile(IDataObject dataObject);

        Task DeleteAsync(IDataObject dataObject);
    }

    public interface IDocumentViewStorageStrategy : IDocumentStorageStrategy
    {
        Task ClearAsync();
    }
}

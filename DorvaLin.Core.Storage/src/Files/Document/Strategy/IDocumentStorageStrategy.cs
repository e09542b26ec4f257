/*
 * Declares mapping a data object to a cross-platform file synchronously and deleting it
 * asynchronously.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Document.Strategy
{
    public interface IDocumentStorageStrategy
    {
        ICrossPlatformFile GetFile(IDataObject dataObject);
        Task DeleteAsync(IDataObject dataObject);
    }
}

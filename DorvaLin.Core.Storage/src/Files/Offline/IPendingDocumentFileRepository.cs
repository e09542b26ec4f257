/*
 * Declares asynchronously getting a document file for a data object and a fileId.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Files.Document;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Offline
{
    public interface IPendingDocumentFileRepository
    {
        Task<IDocumentFile> GetPendingFileAsync(IDataObject dataObject, string fileId);
    }
}

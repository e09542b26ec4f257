/*
 * Looks up the pending document file for one data object and file id.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public interface IPendingDocumentFileRepository
    {
        Task<IDocumentFile> GetPendingFileAsync(IDataObject dataObject, string fileId);
    }
}

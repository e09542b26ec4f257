/*
 * Declares getting read-only or checked-out document files for a data object, deleting them, and
 * invalidating a read-only file by GUID.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Document
{
    public interface IDocumentFileRepository
    {
        Task<IDocumentFile> GetReadOnlyFile(IDataObject dataObject);

        Task<IDocumentFile> GetCheckedOutFile(IDataObject dataObject);

        Task DeleteDocumentFiles(IDataObject dataObject);

        Task InvalidateReadOnlyFile(GUID guid);
    }
}

/*
 * Manages the document files of a data object: gets read-only or checked-out files, downloads
 * them, checks them out and back in, deletes them and discards edits.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.Files.Document;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface IDocumentFileService
    {
        Task<IDocumentFile> GetReadOnlyFileAsync(ICoreDataObject coreDataObject);
        Task<IDocumentFile> GetCheckedOutFileAsync(ICoreDataObject coreDataObject);
        Task DeleteDocumentFilesAsync(ICoreDataObject coreDataObject);
        Task DownloadWithProgressAsync(IDocumentFile documentFile);
        /// <summary>
        /// The cancellation token is nullable, so callers may pass no token at all.
        /// </summary>
        Task DownloadAsync(IDocumentFile readOnlyDocumentFile, CancellationToken? cancellationToken = null);
        Task CheckOutAsync(IDocumentFile checkedOutDocumentFile, CancellationToken? cancellationToken = null);
        Task CheckInAsync(IDocumentFile checkedOutDocumentFile, CancellationToken? cancellationToken = null);
        /// <summary>
        /// The document file is optional, so an edit can be discarded by the document GUID alone.
        /// </summary>
        Task DiscardEdit(GUID documentGuid, IDocumentFile documentFile = null);

    }
}

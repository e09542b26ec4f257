/*
 * Describes a local document file and how its transfer state is reported: DownloadState can be
 * set, and StateChanged reports changes to it. The repository hands out read-only and checked-out
 * files for a data object, deletes them, and invalidates a read-only file.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    /// <summary>
    /// Each member has an explicit value. Uploading comes after Failed at 4.
    /// </summary>
    public enum FileDownloadState
    {
        NotDownloaded = 0,
        Downloading = 1,
        Downloaded = 2,
        Failed = 3,
        Uploading = 4
    }

    public interface IDocumentFile
    {
        IDataObject DataObject { get; }

        VelreRa.Storage.ICrossPlatformFile File { get; }

        FileDownloadState DownloadState { get; set; }

        string DownloadedEtag { get; }

        string ExternalLink { get; }
        long? FileSize { get; }

        string FileType { get; }

        bool IsExternalLink { get; }
        
        bool IsArchiveFile { get; }
        
        string Type { get; }

        event DocumentFile.DownloadStateChangedEventHandler StateChanged;

        Task DeleteAsync();
    }

    public interface IDocumentFileRepository
    {
        Task<IDocumentFile> GetReadOnlyFile(IDataObject dataObject);

        Task<IDocumentFile> GetCheckedOutFile(IDataObject dataObject);

        Task DeleteDocumentFiles(IDataObject dataObject);

        /// <summary>
        /// Takes only a GUID, not a data object.
        /// </summary>
        Task InvalidateReadOnlyFile(GUID guid);
    }
}

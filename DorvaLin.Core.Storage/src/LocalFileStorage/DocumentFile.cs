/*
 * Wraps one data object as a document file: it holds the file handle that the storage strategy
 * returns for that object, and it tracks whether the content is on the device. External links
 * start as Downloaded, and every other document starts as NotDownloaded. Setting DownloadState to
 * a new value raises StateChanged, and a change to Downloaded also records the data object's
 * current ETag. DeleteAsync removes the local content through the strategy and then moves the
 * state back to NotDownloaded.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public class DocumentFile : IDocumentFile
    {
        public delegate void DownloadStateChangedEventHandler (FileDownloadState state);
        public event DownloadStateChangedEventHandler StateChanged;

        private readonly IDocumentStorageStrategy _storageStrategy;
        private FileDownloadState _downloadState;

        public IDataObject DataObject { get; }
        public ICrossPlatformFile File { get; protected set; }
        public virtual string FileType => DataObject.GetField<string>("GWFILETYPE");
        public virtual string Type => DataObject.GetField<string>("TYPE");
        /// <summary>
        /// The stored field is read as a nullable int and widened to long, so this returns null
        /// when the field is missing or DataObject is null.
        /// </summary>
        public virtual long? FileSize => (long?)DataObject?.GetField<int?>("GWDOCUMENTSIZE");
        public string DownloadedEtag { get; private set; }
        public string ExternalLink => DataObject.GetField<string>("EXTERNALLINK");

        /// <summary>
        /// The match ignores case, so "url" and "Url" also count as external links.
        /// </summary>
        public bool IsExternalLink => "URL".Equals(Type, StringComparison.OrdinalIgnoreCase);
        public bool IsArchiveFile => "ARCHIVE".Equals(Type, StringComparison.OrdinalIgnoreCase);

        public DocumentFile(IDataObject dataObject, IDocumentStorageStrategy storageStrategy)
        {
            DataObject = dataObject;
            _storageStrategy = storageStrategy;
            // External links have no file to fetch, so they start in the Downloaded state. In that
            // case DownloadedEtag stays null, because the setter is not used here.
            _downloadState = IsExternalLink
                ? FileDownloadState.Downloaded
                : FileDownloadState.NotDownloaded;
            File = storageStrategy.GetFile(dataObject);
        }

        public async Task DeleteAsync()
        {
            await _storageStrategy.DeleteAsync(DataObject);
            DownloadState = FileDownloadState.NotDownloaded;
        }

        public FileDownloadState DownloadState
        {
            get
            {
                return _downloadState;
            }
            set
            {
                // Setting the same state again returns early, so no event is raised and
                // DownloadedEtag is not refreshed.
                if (_downloadState == value) {
                    return;
                }

                _downloadState = value;
                if (_downloadState == FileDownloadState.Downloaded) {
                    // This keeps the ETag the object had when it became Downloaded. It is not
                    // cleared when the state later changes to anything else.
                    DownloadedEtag = DataObject.ETag;
                }
                StateChanged?.Invoke(value);
            }
        }

    }
}

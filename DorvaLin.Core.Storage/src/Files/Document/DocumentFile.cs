/*
 * Wraps a document record's data object together with a storage strategy that supplies the local
 * file and deletes stored content. Most properties read fields from the data object. The class
 * also tracks whether the content is downloaded. The constructor asks the strategy for the file
 * and starts URL-type records as already downloaded. Changing DownloadState raises StateChanged,
 * and on a switch to Downloaded it records the data object's current ETag.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Storage.Files.Document.Strategy;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Document
{
    public class DocumentFile : IDocumentFile
    {
        #region Private fields

        private readonly IDocumentStorageStrategy _storageStrategy;
        private DocumentFileDownloadState _downloadState;

        #endregion

        #region Public properties

        public IDataObject DataObject { get; }
        public ICrossPlatformFile File { get; protected set; }

        public virtual string FileType => DataObject.GetField<string>("GWFILETYPE");

        public virtual string Type => DataObject.GetField<string>("TYPE");

        /// <summary>
        /// The null-conditional returns null when there is no data object or the size field is
        /// empty; otherwise the stored int is widened to long.
        /// </summary>
        public virtual long? FileSize => DataObject?.GetField<int?>("GWDOCUMENTSIZE");

        public string DownloadedEtag { get; private set; }

        public string ExternalLink => DataObject.GetField<string>("EXTERNALLINK");

        /// <summary>
        /// Matches "URL" ignoring case; a null Type counts as not an external link.
        /// </summary>
        public bool IsExternalLink =>
            Type?.Equals("URL", StringComparison.OrdinalIgnoreCase) ??
            false;

        public bool IsArchiveFile =>
            Type?.Equals("ARCHIVE", StringComparison.OrdinalIgnoreCase) ??
            false;

        public DocumentFileDownloadState DownloadState
        {
            get { return _downloadState; }
            set
            {
                // Assigning the current value does nothing, so subscribers are never notified
                // twice for the same state.
                if (_downloadState == value)
                    return;
                _downloadState = value;
                // The ETag is captured only when the state becomes Downloaded and is not cleared
                // when it later changes.
                if (_downloadState == DocumentFileDownloadState.Downloaded)
                    DownloadedEtag = DataObject.ETag;
                StateChanged?.Invoke(value);
            }
        }

        #endregion

        #region Event

        public event DownloadStateChangedEventHandler StateChanged;
        public delegate void DownloadStateChangedEventHandler(DocumentFileDownloadState state);

        #endregion

        public DocumentFile(IDataObject dataObject, IDocumentStorageStrategy storageStrategy)
        {
            DataObject = dataObject;
            _storageStrategy = storageStrategy;
            // External links have no content to fetch, so they start as Downloaded. Writing the
            // field directly raises no event and leaves DownloadedEtag null.
            _downloadState = IsExternalLink
                ? DocumentFileDownloadState.Downloaded
                : DocumentFileDownloadState.NotDownloaded;
            File = storageStrategy.GetFile(dataObject);
        }

        #region Public methods

        public async Task DeleteAsync()
        {
            await _storageStrategy.DeleteAsync(DataObject);
            // Goes through the property setter so listeners hear of the reset, unless the state
            // was already NotDownloaded.
            DownloadState = DocumentFileDownloadState.NotDownloaded;
        }

        #endregion
    }
}

/*
 * Presents a user-picked file as a document file, so it can be uploaded in place of the original.
 * File and FileType come from the picked file. Almost everything else is read from, or written
 * through to, the wrapped original, including deletion.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base;
using DorvaLin.Core.Storage.Files.Document;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    public class PickedDocumentFile : IDocumentFile
    {
        private readonly IDocumentFile _originalDocumentFile;

        public IDataObject DataObject => this._originalDocumentFile.DataObject;
        public ICrossPlatformFile File { get; }

        public DocumentFileDownloadState DownloadState
        {
            get => this._originalDocumentFile.DownloadState;
            set => this._originalDocumentFile.DownloadState = value;
        }

        public string DownloadedEtag { get; }
        public string ExternalLink => this._originalDocumentFile.ExternalLink;
        /// <summary>
        /// This is the original document's size, not the picked file's.
        /// </summary>
        public long? FileSize => this._originalDocumentFile.FileSize;

        /// <summary>
        /// Unlike Type, which is forwarded, this is computed from the picked file, so the two can
        /// disagree after an extension change.
        /// </summary>
        public string FileType => File.GetGwFileType();

        public bool IsExternalLink => this._originalDocumentFile.IsExternalLink;
        public bool IsArchiveFile => this._originalDocumentFile.IsArchiveFile;
        public string Type => this._originalDocumentFile.Type;

        public PickedDocumentFile(IDocumentFile originalDocumentFile, ICrossPlatformFile pickedFile)
        {
            this._originalDocumentFile = originalDocumentFile;
            File = pickedFile;
        }

        public async Task DeleteAsync()
        {
            await _originalDocumentFile.DeleteAsync();
        }

        public event DocumentFile.DownloadStateChangedEventHandler StateChanged
        {
            // The accessors discard handlers, so subscribers to this wrapper are never notified.
            add { }
            remove { }
        }
    }
}

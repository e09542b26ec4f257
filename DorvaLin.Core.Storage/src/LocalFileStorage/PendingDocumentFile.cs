/*
 * Represents a document file whose content is still waiting for upload. Its type is always
 * "ARCHIVE". The extension and size come from the caller: the pending document repository passes
 * the stored extension and the size of the offline copy.
 */
using DorvaLin.Core.Storage.LocalFileStorage.Document;
using DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public class PendingDocumentFile : DocumentFile
    {
        public override string FileType { get; }

        public override long? FileSize { get; }

        public override string Type
        {
            get { return "ARCHIVE"; }
        }

        public PendingDocumentFile(IDataObject dataObject, IDocumentStorageStrategy storageStrategy, string extension, long? fileSize) :
            base(dataObject, storageStrategy)
        {
            FileType = extension;
            FileSize = fileSize;
        }
    }
}

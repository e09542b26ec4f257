/*
 * A document file whose file type and size are passed in when it is built, not read from
 * elsewhere. The given extension becomes FileType, and Type always reports "ARCHIVE".
 */
using DorvaLin.Core.Storage.Files.Document;
using DorvaLin.Core.Storage.Files.Document.Strategy;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Offline
{
    public class PendingDocumentFile : DocumentFile
    {
        public override string FileType { get; }
        /// <summary>
        /// This stays null when the caller passes no size.
        /// </summary>
        public override long? FileSize { get; }
        public override string Type => "ARCHIVE";

        public PendingDocumentFile(IDataObject dataObject, IDocumentStorageStrategy storageStrategy, string extension, long? fileSize) 
            : base(dataObject, storageStrategy)
        {
            FileType = extension;
            FileSize = fileSize;
        }
    }
}

/*
 * Decides whether a file is a PDF and, if so, builds a document for it through the subclass's
 * CreatePdfDocument. Each created document gets its own freshly named subfolder under the
 * rendered-documents folder, so page images from different Create calls never share a location.
 */
using System;
using VelreRa.Storage;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Files;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents {
    public abstract class CrossDocumentFactoryBase : ICrossDocumentFactory {
        private readonly IStorageItemRepository _storageItemRepository;

        protected CrossDocumentFactoryBase(IStorageItemRepository storageItemRepository) {
            _storageItemRepository = storageItemRepository;
        }

        public bool SupportsFile(ICrossPlatformFile documentFile) {
            return IsPdfFile(documentFile);
        }

        public ICrossDocument Create(ICrossPlatformFile documentFile) {
            if (! IsPdfFile(documentFile)) {
                // Non-PDF files yield null rather than an exception, so callers must handle null
                // or check SupportsFile first.
                return null;
            }

            var renderTargetFolder = _storageItemRepository.RenderedDocumentsFolder.GetSubFolder(GUID.Generate().ToString());

            return CreatePdfDocument(documentFile, renderTargetFolder);
        }

        protected abstract ICrossDocument CreatePdfDocument(ICrossPlatformFile documentFile, ICrossPlatformFolder renderTargetFolder);

        private bool IsPdfFile(ICrossPlatformFile documentFile) {
            // Since && binds tighter than ||, either a valid PDF MIME type or a pdf extension is
            // enough on its own.
            return documentFile.ContentType.MimeTypeValid && 
                   string.Equals(documentFile.ContentType.MimeType, "application/pdf", StringComparison.OrdinalIgnoreCase) ||  
                   documentFile.GetExtensionWithoutDot().Equals("pdf", StringComparison.OrdinalIgnoreCase);
        }
    }
}

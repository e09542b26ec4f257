/*
 * Edits a document by opening its file in an external app, and uploads that same document object
 * rather than a separate copy.
 */
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Storage.Files.Document;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Basic.Document.Strategy;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    public sealed class SameDocumentFileEditStrategy : DocumentFileEditStrategyBase
    {
        public SameDocumentFileEditStrategy(IDocumentFileService documentFileService, ISystemServices systemServices) : 
            base(documentFileService, systemServices)
        { }

        public override async Task EditDocumentAsync(IDocumentFile documentFile, bool displayAppChooser = false)
        {
            // Passes displayAppChooser through, so the caller decides whether the system offers an
            // app picker.
            await SystemServices.LaunchFileForEditingAsync(documentFile.File, displayAppChooser);
        }

        /// <summary>
        /// Edits land in the original file, so it is returned unchanged for upload.
        /// </summary>
        protected override Task<IDocumentFile> GetDocumentFileToUpload(IDocumentFile originalDocumentFile) =>
            Task.FromResult(originalDocumentFile);
    }
}

/*
 * Narrows the inherited file-picking edit strategy so that the base class's upload selection runs
 * only when a hash check reports a change, and otherwise hands back the document file it was
 * given.
 */
using System.Threading.Tasks;

using DorvaLin.Core.Storage.Files.Document;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    /// <summary>
    /// Grabs the original DocumentFile from an upload, suitable for simple unchanged file upload.
    /// </summary>
    public sealed class UnchangedFilePickingDocumentFileEditStrategy
        : FilePickingDocumentFileEditStrategy
    {
        /// <summary>
        /// Adds no state of its own; every dependency is passed to the base constructor in the same
        /// order.
        /// </summary>
        public UnchangedFilePickingDocumentFileEditStrategy(
            IDocumentFileService documentFileService,
            ISystemServices systemServices,
            ICrossFilePicker filePicker,
            IFeatureSet featureSet,
            IWindowManager windowManager)
            : base(
                documentFileService,
                systemServices,
                filePicker,
                featureSet,
                windowManager)
        {
        }

        protected override async Task<IDocumentFile> GetDocumentFileToUpload(
            IDocumentFile originalDocumentFile)
        {
            // When HashChangedSinceDownload yields false, the same originalDocumentFile instance
            // is returned and base.GetDocumentFileToUpload is never awaited; only a true result
            // runs the inherited logic.
            return
                (await HashChangedSinceDownload(originalDocumentFile))
                    ? await base.GetDocumentFileToUpload(originalDocumentFile)
                    : originalDocumentFile;
        }
    }
}

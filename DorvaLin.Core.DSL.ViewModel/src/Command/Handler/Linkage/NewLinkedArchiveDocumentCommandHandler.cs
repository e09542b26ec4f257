/*
 * Reuses the linked file upload flow for a separate command id, changing only how the file is
 * chosen. Picking is delegated straight to the inherited FilePicker's ChooseFile call. The
 * constructor only forwards its dependencies to the base class, so construction and the rest of
 * the upload and linking behaviour come from NewLinkedFileUploadCommandHandler.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
    [HandlerForCommand("smartdesign.document.new_linked_archive_document")]
    public class NewLinkedArchiveDocumentCommandHandler : NewLinkedFileUploadCommandHandler
    {
        public NewLinkedArchiveDocumentCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IDataObjectInitializerFactory dataObjectInitializerFactory, ILinkHandler linkHandler, IWindowManager windowManager, ICrossFilePicker crossFilePicker, IAvailabilitySet availabilitySet, IMultipleFileUploadProcess multipleFileUploadProcess, IDataObjectRepository dataObjectRepository)
            : base(objectTypeDefinitionRepository, dataObjectInitializerFactory, linkHandler, windowManager, crossFilePicker, availabilitySet, multipleFileUploadProcess, dataObjectRepository)
        {
        }

        /// <summary>
        /// Returns whatever FilePickerResult ChooseFile produces, without changing it; the base
        /// flow consumes that result.
        /// </summary>
        protected override async System.Threading.Tasks.Task<FilePickerResult> PickFile(FilePickMode allowedMode = FilePickMode.All)
        {
            return await FilePicker.ChooseFile();
        }
    }
}

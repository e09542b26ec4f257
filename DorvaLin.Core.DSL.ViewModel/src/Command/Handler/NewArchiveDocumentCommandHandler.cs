/*
 * Handles the new archive document command by reusing the file upload creation flow of its base
 * class and changing only how the file is chosen. The constructor passes every dependency on
 * unchanged, and PickFile is its only override.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Converter;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using static DorvaLin.Core.DSL.ViewModel.Service.FileOpening.FilePickMode;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// Binds this handler to the archive document command identifier.
    /// </summary>
    [HandlerForCommand("smartdesign.document.new_archive_document")]
    public sealed class NewArchiveDocumentCommandHandler : NewFileUploadCommandHandler
    {
        /// <summary>
        /// Takes the same dependencies as the upload base, including the file picker and the
        /// multiple upload process, and passes them on in the same order without keeping any of its
        /// own.
        /// </summary>
        public NewArchiveDocumentCommandHandler(
            INavigationService navigationService,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectRepository dataObjectRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IMainThreadDispatcher mainThreadDispatcher,
            IWindowManager windowManager,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IAvailabilitySet availabilitySet,
            ICrossFilePicker filePicker,
            IMultipleFileUploadProcess multipleFileUploadProcess) : base(
                navigationService,
                coreDataObjectFactory,
                dataObjectRepository,
                objectTypeDefinitionRepository,
                mainThreadDispatcher,
                windowManager,
                dataObjectInitializerFactory,
                availabilitySet,
                filePicker,
                multipleFileUploadProcess)
        { }

        /// <summary>
        /// Lets the user pick a file through the picker held by the base class. The allowedMode
        /// argument, which defaults to All, is not consulted, so every call goes to ChooseFile with
        /// no arguments whatever mode the caller asks for.
        /// </summary>
        protected override async Task<FilePickerResult> PickFile(FilePickMode allowedMode = All)
        {
            return await FilePicker.ChooseFile();
        }
    }
}

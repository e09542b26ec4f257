/*
 * Picks one or more files and turns each into a new archive document linked to the source form.
 * ExecuteAsync first checks ArchiveDocumentCreationAvailable, then ensures parameters exist and
 * asks the subclass's PickFile for files. With exactly one file, creation runs interactively with
 * the create form shown. Otherwise the result goes to MultipleFileUploadProcess, which receives
 * InitializeAndUploadSingleFile as a callback that creates documents with no form and no
 * interaction. Both paths go through StartNewDocumentCreationAsync. It writes Keyword and FileType
 * into the shared parameters' InitialFieldValues and stores the picker result there before
 * CreateAndLink.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.DSL.ViewModel.Validation;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
    public abstract class NewLinkedFileUploadCommandHandler : NewLinkedCommandHandler
    {
        protected readonly IWindowManager WindowManager;
        protected readonly ICrossFilePicker FilePicker;
        /// <summary>
        /// Gates every execution: when ArchiveDocumentCreationAvailable is false, no picker opens
        /// and nothing is created.
        /// </summary>
        private readonly IAvailabilitySet _availabilitySet;
        protected readonly IMultipleFileUploadProcess MultipleFileUploadProcess;

        private PopupViewModel _progressPopup;

        public override bool AllowRepeatedExecution => true;

        /// <summary>
        /// Subclasses decide which picker opens; returning null makes ExecuteAsync stop without
        /// creating anything.
        /// </summary>
        protected abstract Task<FilePickerResult> PickFile(FilePickMode allowedMode = FilePickMode.All);

        public NewLinkedFileUploadCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            ILinkHandler linkHandler, IWindowManager windowManager,
            ICrossFilePicker filePicker,
            IAvailabilitySet availabilitySet,
            IMultipleFileUploadProcess multipleFileUploadProcess,
            IDataObjectRepository dataObjectRepository)
            : base(dataObjectInitializerFactory, objectTypeDefinitionRepository, linkHandler, dataObjectRepository)
        {
            WindowManager = windowManager;
            FilePicker = filePicker;
            _availabilitySet = availabilitySet;
            MultipleFileUploadProcess = multipleFileUploadProcess;
        }

        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Uses the handler's own Parameters, which may be null, and allows every pick mode.
            await ExecuteAsync(sourceForm, sourceWidget, Parameters, FilePickMode.All);
        }

        protected async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget, NewLinkedCommandParameters parameters, FilePickMode mode)
        {
            // Checked before the picker opens. When unavailable, the error dialog is awaited and
            // the method returns.
            if (!_availabilitySet.ArchiveDocumentCreationAvailable)
            {
                await WindowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return;
            }

            // A null argument is replaced so that the later writes to InitialFieldValues and
            // FilePickerResult have an object to land on.
            if (parameters == null)
            {
                parameters = new NewLinkedCommandParameters();
            }

            var filePickerResult = await PickFile(mode);
            if (filePickerResult == null)
            {
                return;
            }

            // Exactly one file takes the single path. Zero files and two or more both go to
            // MultipleFileUploadProcess.
            var splitToSingle = filePickerResult.Files.Count() == 1;

            if (splitToSingle)
            {
                await StartNewDocumentCreationAsync(sourceForm, parameters, filePickerResult, true);
            }
            else
            {
                await MultipleFileUploadProcess.SaveMultipleDocument(
                    sourceForm, parameters, filePickerResult, InitializeAndUploadSingleFile);
            }
        }

        /// <summary>
        /// Adapter matching the callback shape MultipleFileUploadProcess expects. The cast throws
        /// InvalidCastException if the parameters are not NewLinkedCommandParameters. Each document
        /// is created without a form and non-interactively, with the cancellation token source
        /// passed through.
        /// </summary>
        private async Task<ICoreDataObject> InitializeAndUploadSingleFile(IFormViewModel sourceForm,
            CommandParameters parameters, FilePickerResult filePickerResult, System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            return await StartNewDocumentCreationAsync(sourceForm, (NewLinkedCommandParameters) parameters,
                filePickerResult,
                false, false, cancellationTokenSource);
        }

        private async Task<ICoreDataObject> StartNewDocumentCreationAsync(IFormViewModel sourceForm,
            NewLinkedCommandParameters parameters,
            FilePickerResult filePickResult, bool showCreateForm, bool interactive = true,
            System.Threading.CancellationTokenSource cancellationTokenSource = null)
        {
            var file = filePickResult.SingleFile;
            // The dictionary is created lazily and then reused. Keys set for an earlier file stay
            // on the parameters unless a later file overwrites them.
            if (parameters.InitialFieldValues == null)
            {
                parameters.InitialFieldValues = new Dictionary<FieldName, object>();
            }

            // Keyword is filled from the file name without extension only when the name is
            // non-empty.
            if (!string.IsNullOrEmpty(file.Name))
            {
                parameters.InitialFieldValues[FieldNames.Keyword] = file.GetNameWithoutExtension();
            }

            var fileType = file.GetGwFileType();
            // FileType is written only when GetGwFileType yields a non-empty string.
            if (!string.IsNullOrEmpty(fileType))
            {
                parameters.InitialFieldValues[FieldNames.Document.FileType] = fileType;
            }

            // Stored on the parameters so later steps can read how the file was picked; the photo
            // handler reads its FilePickMode after the edit form closes.
            parameters.FilePickerResult = filePickResult;
            return await CreateAndLink(sourceForm, parameters, showCreateForm, interactive, cancellationTokenSource);
        }

        /// <summary>
        /// Archive document initializers depend only on object type and source form; the parameters
        /// are not used here.
        /// </summary>
        protected override IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType, IFormViewModel sourceForm, NewLinkedCommandParameters parameters)
        {
            return DataObjectInitializerFactory.CreateArchiveDocumentInitializers(objectType, sourceForm);
        }
    }
}

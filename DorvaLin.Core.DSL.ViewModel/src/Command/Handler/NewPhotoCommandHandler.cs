using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Context;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// Photo flavour of the file upload command: narrows the picker to photos and can chain further
    /// camera captures.
    /// </summary>
    [HandlerForCommand("dorvalin.internal.new_photo")]
    public sealed class NewPhotoCommandHandler : NewFileUploadCommandHandler
    {
        private readonly IFeatureSet _featureSet;

        public NewPhotoCommandHandler(
            INavigationService navigationService,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectRepository dataObjectRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IMainThreadDispatcher mainThreadDispatcher,
            IWindowManager windowManager,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IAvailabilitySet availabilitySet,
            ICrossFilePicker filePicker,
            IFeatureSet featureSet,
            IMultipleFileUploadProcess multipleFileUploadProcess)
            : base(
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
        {
            _featureSet = featureSet;
        }

        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Both conditions must hold: the inherited upload checks, and the photo upload feature
            // being available.
            return base.IsExecutable(sourceForm, sourceWidget) && _featureSet.UploadPhoto.IsAvailable;
        }

        protected override async Task<FilePickerResult> PickFile(FilePickMode allowedMode = FilePickMode.All)
        {
            // The command label doubles as the picker title; a null label is passed through as it
            // is.
            return await FilePicker.ChoosePhoto(Definition?.Label?.TranslationValue, allowedMode);
        }

        protected override Task OnBeforeCreateFormClosed(
            IFormViewModel sourceForm,
            ModalFormResult modalFormResult,
            NewFileCommandParameters commandParameters,
            bool openAfterSaving)
        {
            // A cancelled or missing modal result means nothing was saved, so the "more photos"
            // prompt is skipped.
            if (modalFormResult == null || modalFormResult.Type == ModalFormResultType.Negative)
            {
                return Task.FromResult(true);
            }

            if (commandParameters == null)
            {
                return Task.FromResult(true);
            }

            // Only a multi-shot camera pick offers another round; picks from the gallery or a
            // single shot end here without a prompt.
            if (commandParameters.FilePickerResult.FilePickMode == FilePickMode.PhotoFromCameraMultiple)
            {
                var dialog = DialogBuilder
                    .CreateDialog(
                        Definition?.Label?.TranslationValue,
                        Base.Resource.Strings.Strings.DialogWantToTakeMorePhoto)
                    .WithPositiveAction(
                        Base.Resource.Strings.Strings.DialogYesButtonText,
                        () => ExecuteAsync(sourceForm, commandParameters, FilePickMode.PhotoFromCameraMultiple))
                    .WithNegativeAction(Base.Resource.Strings.Strings.DialogNoButtonText)
                    .Build();

                WindowManager.ShowDialog(dialog);
            }

            return Task.FromResult(true);
        }
    }
}

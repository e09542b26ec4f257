/*
 * Photo variant of the linked file upload: photos are chosen through FilePicker.ChoosePhoto,
 * titled with the definition's label. Before each run it sets OnAfterEditFormClosed on Parameters.
 * After a positive close of the edit form, when the photo came from PhotoFromCameraMultiple mode,
 * a dialog asks whether to take another photo. Yes reruns the upload with the same parameters and
 * that mode, so the callback stays attached and the cycle repeats until No or a negative close.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.DSL.ViewModel.Validation;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
    /// <summary>
    /// Registers this handler for the given internal command identifier.
    /// </summary>
    [HandlerForCommand("dorvalin.internal.new_linked_photo")]
    public class NewLinkedPhotoCommandHandler : NewLinkedFileUploadCommandHandler
    {
        public NewLinkedPhotoCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IDataObjectInitializerFactory dataObjectInitializerFactory, ILinkHandler linkHandler, IWindowManager windowManager, ICrossFilePicker filePicker, IAvailabilitySet availabilitySet, IMultipleFileUploadProcess multipleFileUploadProcess, IDataObjectRepository dataObjectRepository) : base(objectTypeDefinitionRepository, dataObjectInitializerFactory, linkHandler, windowManager, filePicker, availabilitySet, multipleFileUploadProcess, dataObjectRepository)
        {
        }

        protected override NewLinkedCommandParameters CreateDefaultParameters()
        {
            return new NewLinkedCommandParameters();
        }

        protected override async Task<FilePickerResult> PickFile(FilePickMode allowedMode = FilePickMode.All)
        {
            // The label may be null at either level; the null then goes to the picker as the
            // title.
            return await FilePicker.ChoosePhoto(Definition?.Label?.TranslationValue, allowedMode);
        }

        protected override Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Assigned on every run, replacing any earlier callback. It captures the handler's
            // Parameters at call time.
            Parameters.OnAfterEditFormClosed = (modalFormResult) => OnAfterLinkingProcessFinished(sourceForm, Parameters, modalFormResult);
            
            return base.ExecuteAsync(sourceForm, sourceWidget);
        }

        private Task OnAfterLinkingProcessFinished(IFormViewModel sourceForm, ILinkCommandParameters commandParameters, ModalFormResult modalFormResult)
        {
            // A missing or negative form result ends the cycle; the returned value is always a
            // completed task of true.
            if (modalFormResult == null || modalFormResult.Type == ModalFormResultType.Negative)
            {
                return Task.FromResult(true);
            }

            var parameters = commandParameters as NewLinkedCommandParameters;
            if (parameters == null)
            {
                return Task.FromResult(true);
            }

            // FilePickerResult was set by StartNewDocumentCreationAsync before CreateAndLink, on
            // both the single and the multiple path.
            if (parameters.FilePickerResult.FilePickMode == FilePickMode.PhotoFromCameraMultiple)
            {
                // Yes calls the four-argument ExecuteAsync with a null widget and the same
                // parameters. It does not reassign OnAfterEditFormClosed, but the callback already
                // stored on those parameters keeps the loop going. The earlier Keyword and
                // FileType remain unless the new photo supplies its own.
                var dialog = DialogBuilder.CreateDialog(Definition?.Label?.TranslationValue, Strings.DialogWantToTakeMorePhoto).WithPositiveAction(Strings.DialogYesButtonText, new AsyncCommand(() => ExecuteAsync(sourceForm, null, parameters, FilePickMode.PhotoFromCameraMultiple))).WithNegativeAction(Strings.DialogNoButtonText).Build();
                
                // Not awaited: the dialog is shown and this method returns immediately, before the
                // user answers.
                WindowManager.ShowDialog(dialog);
            }
            
            return Task.FromResult(true);
        }
    }
}

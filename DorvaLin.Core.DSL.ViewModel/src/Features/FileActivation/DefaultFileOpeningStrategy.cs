/*
 * Turns an incoming file into a new archive document by running a document-creation command with
 * initialization parameters built from that file. ProcessFileAsync stops early with a hint dialog
 * while the window shows a popup. Otherwise it wraps the file in a stream provider, copies the
 * file's name and file type into document fields, and sets the file's content type. When
 * ConsiderContext is set and the current main form shows a record in read mode, that record
 * becomes the direct ancestor of the new document.
 */
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Storage;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation
{
    /// <summary>
    /// DefaultFileOpeningStrategy.
    /// </summary>
    public class DefaultFileOpeningStrategy : IFileOpeningStrategy
    {
        /// <summary>
        /// The command handler factory.
        /// </summary>
        private readonly ICommandHandlerFactory _commandHandlerFactory;

        /// <summary>
        /// The window manager.
        /// </summary>
        private readonly IWindowManager _windowManager;

        /// <summary>
        /// The dialog manager.
        /// </summary>
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// The data object repository.
        /// </summary>
        private readonly IDataObjectRepository _dataObjectRepository;

        /// <summary>
        /// When true, the record shown in the current main form becomes the new document's parent;
        /// the factory sets this only for the UploadIntoContext intent.
        /// </summary>
        public bool ConsiderContext { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultFileOpeningStrategy" /> class.
        /// </summary>
        /// <param name="commandHandlerFactory">The command handler factory.</param>
        /// <param name="windowManager">The window manager.</param>
        /// <param name="dialogManager">The dialog manager.</param>
        /// <param name="dataObjectRepository">The data object repository.</param>
        public DefaultFileOpeningStrategy(
            ICommandHandlerFactory commandHandlerFactory,
            IWindowManager windowManager,
            IDialogManager dialogManager,
            IDataObjectRepository dataObjectRepository)
        {
            _commandHandlerFactory = commandHandlerFactory;
            _windowManager = windowManager;
            _dialogManager = dialogManager;
            _dataObjectRepository = dataObjectRepository;
        }

        /// <summary>
        /// Processes the file asynchronous.
        /// </summary>
        /// <param name="crossPlatformFile">The cross platform file.</param>
        public async Task ProcessFileAsync(ICrossPlatformFile crossPlatformFile)
        {
            // An open popup blocks the whole upload, so the command is never run and the user only
            // sees the hint dialog.
            if (_windowManager.Window.HasPopup)
            {
                await ShowMessage(Strings.FileUploadBlockedByPopupMessage);
                return;
            }

            var initializationParametersBuilder = new DataObjectInitializationParametersBuilder()
                .SetStreamProvider(new GenericFileStreamProvider(crossPlatformFile));

            // A missing file or an empty name leaves the keyword field unset rather than writing
            // an empty value.
            var crossPlatformFileName = crossPlatformFile?.GetNameWithoutExtension();
            if (!string.IsNullOrEmpty(crossPlatformFileName))
            {
                initializationParametersBuilder.SetFieldValue(FieldNames.Keyword, crossPlatformFileName);
            }

            // The same rule applies to the file type: it is set only when a non-empty value comes
            // back.
            var crossPlatformFileExtension = crossPlatformFile?.GetGwFileType();
            if (!string.IsNullOrEmpty(crossPlatformFileExtension))
            {
                initializationParametersBuilder.SetFieldValue(FieldNames.Document.FileType, crossPlatformFileExtension);
            }

            crossPlatformFile?.SetContentTypeByExtension();

            // Because of the short-circuit, the form lookup runs only when ConsiderContext is
            // true, and a failed lookup simply creates the document without a parent.
            if (ConsiderContext && TryGetCoreDataObjectFromCurrentMainForm(out var currentCoreDataObject))
            {
                initializationParametersBuilder.SetDirectAncestor(_dataObjectRepository, currentCoreDataObject);
            }

            await _commandHandlerFactory.ExecuteOnceAsync(
                "smartdesign.document.new_archive_document",
                Command.ExecutionContext.EmptyCommandExecutionContext.Default,
                new CommandParametersOverride<NewCommandParameters>(parameters =>
                {
                    // The builder is built inside the override, so the stream provider, field
                    // values and any ancestor gathered above are applied to the command's
                    // NewCommandParameters.
                    parameters.InitializationParameters = initializationParametersBuilder.Build();
                }));
        }

        private async Task ShowMessage(string message)
        {
            var dialogViewModel = DialogBuilder.CreateDialog(Strings.DialogHintTitle, message)
                .WithPositiveAction(Strings.DialogOkButtonText)
                .Build();

            await _dialogManager.ShowDialogAsync(dialogViewModel);
        }

        /// <summary>
        /// Every failure maps to false, and the caller then skips the ancestor without seeing an
        /// error.
        /// </summary>
        private bool TryGetCoreDataObjectFromCurrentMainForm(out ICoreDataObject coreDataObject)
        {
            coreDataObject = null;

            try
            {
                // A null anywhere in the window, tab or frame chain yields null, which is reported
                // as "no context".
                var currentMainColumn = _windowManager.Window?.CurrentTab?.CurrentFrame?.MainColumn;
                if (!currentMainColumn.HasValue)
                {
                    return false;
                }

                var currentForm = _windowManager.Window.CurrentTab.CurrentFrame.GetForm(currentMainColumn.Value);
                // Only a record form in read mode qualifies; a missing form, another kind of form,
                // or a form in any other mode returns false.
                if (currentForm == null || !currentForm.IsRecordForm() || currentForm.Mode != Model.Form.FormState.Read)
                {
                    return false;
                }
               
                coreDataObject = currentForm.GetCoreDataObjectFromRecordForm();

                return coreDataObject != null;
            }
            catch
            {
                return false;
            }
        }
    }
}

/*
 * Handles an externally shared or dropped file by checking three things in turn: the feature is
 * available, no popup is open, and the file has an extension. Only then does it hand the file to
 * the new archive document command as an external file-pick result. If the feature is off, it
 * returns silently. If a popup is open or the extension is missing, it shows a hint dialog with a
 * single OK button and stops.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Command;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
    public class DefaultFileOpeningStrategy : IFileOpeningStrategy
    {
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IWindowManager _windowManager;
        private readonly IFeatureSet _featureSet;
        private readonly IDialogManager _dialogManager;

        public DefaultFileOpeningStrategy(ICommandHandlerFactory commandHandlerFactory, IWindowManager windowManager, IFeatureSet featureSet, IDialogManager dialogManager)
        {
            _commandHandlerFactory = commandHandlerFactory;
            _windowManager = windowManager;
            _featureSet = featureSet;
            _dialogManager = dialogManager;
        }

        public async Task ProcessFileAsync(VelreRa.Storage.ICrossPlatformFile crossPlatformFile, Base.Setting.Value.FileOpeningParameters parameters = null)
        {
            // The feature flag is checked first, so nothing is shown to the user when uploads from
            // sharing or drag and drop are off.
            if (!_featureSet.DocumentUploadFromSharingAndDragAndDrop.IsAvailable)
            {
                return;
            }
            // An open popup blocks the import, and the user gets a message instead of the command
            // running.
            if (_windowManager.Window.HasPopup)
            {
                await ShowMessage(Strings.FileUploadBlockedByPopupMessage);
                return;
            }
            // Both a null and an empty extension count as missing, so a file such as "notes" is
            // refused.
            if (string.IsNullOrEmpty(crossPlatformFile.GetExtensionWithoutDot()))
            {
                await ShowMessage(Strings.FileUploadBlockedByMissingExtension);
                return;
            }
            // The external pick mode marks the file as coming from outside the app's own picker.
            var filePickerResult = new FilePickerResult(crossPlatformFile, FilePickMode.External);
            var parameter = new NewFileCommandParameters
            {
                FilePickerResult = filePickerResult
            };
            await _commandHandlerFactory.ExecuteOnceAsync("smartdesign.document.new_archive_document", ExecutionContext.EmptyCommandExecutionContext.Default, parameter);
        }

        /// <summary>
        /// Builds a dialog with the hint title, the given text and one OK action, then waits until
        /// it is shown.
        /// </summary>
        private async Task ShowMessage(string message)
        {
            var alert = DialogBuilder.CreateDialog(Strings.DialogHintTitle, message)
                .WithPositiveAction(Strings.DialogOkButtonText).Build();
            await _dialogManager.ShowDialogAsync(alert);
        }
    }
}

/*
 * Lets the user open a document in an external app and later replace it with a file they pick.
 * EditDocumentAsync launches the local file, but first asks the user in a yes/no dialog when its
 * hash differs from the download; Yes runs the same launch command. For upload,
 * GetDocumentFileToUpload picks a file and compares its extension with the original's, ignoring
 * case. A matching file is wrapped together with the original in a PickedDocumentFile. A differing
 * extension is accepted only when the feature set allows extension changes and the user confirms;
 * every other path throws DocumentEditingAbortedException.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Storage.Files.Document;
using Strings = DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Basic.Document.Strategy;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    public class FilePickingDocumentFileEditStrategy : DocumentFileEditStrategyBase
    {
        private readonly ICrossFilePicker _filePicker;
        private readonly IFeatureSet _featureSet;
        private readonly IWindowManager _windowManager;

        public FilePickingDocumentFileEditStrategy(IDocumentFileService documentFileService,
            ISystemServices systemServices, ICrossFilePicker filePicker, IFeatureSet featureSet, IWindowManager windowManager)
            : base(documentFileService, systemServices)
        {
            this._filePicker = filePicker;
            this._featureSet = featureSet;
            this._windowManager = windowManager;
        }

        public override async Task EditDocumentAsync(IDocumentFile documentFile, bool displayAppChooser = false)
        {
            // The launch is wrapped in a command so the same action can run directly or be bound
            // to the dialog's Yes button.
            AsyncCommand openCommand = new AsyncCommand(() => this.SystemServices.LaunchFileForEditingAsync(documentFile.File, displayAppChooser));

            // An unchanged local file is opened straight away; one whose hash already differs from
            // the download holds changes the picked file may overwrite, so the user is asked first.
            if (!await HashChangedSinceDownload(documentFile))
            {
                await openCommand.ExecuteAsync(null);                
            }
            else
            {
                DialogViewModel dialog = DialogBuilder.CreateDialog(Strings.Strings.DialogHintTitle, Strings.Strings.PotentialOverridePreviousChanges)
                    .WithPositiveAction(Strings.Strings.DialogYesButtonText, openCommand)
                    .WithNegativeAction(Strings.Strings.DialogNoButtonText)
                    .Build();

                // The No action has no command, so choosing it launches nothing and the method
                // still completes normally.
                await _windowManager.ShowDialogAsync(dialog);
            }
        }

        protected override async Task<IDocumentFile> GetDocumentFileToUpload(IDocumentFile originalDocumentFile)
        {
            return await ChooseNewFileInto(originalDocumentFile);
        }

        private async Task<IDocumentFile> ChooseNewFileInto(IDocumentFile originalDocumentFile)
        {
            ICrossPlatformFile pickedFile = await PickFile();
            return await CheckPickedFileExtension(pickedFile, originalDocumentFile);
        }

        private async Task<ICrossPlatformFile> PickFile()
        {
            FilePickerResult result = await this._filePicker.ChooseFile();
            // The null-conditional treats a null picker result the same as a result with no single
            // file: both end in an abort.
            ICrossPlatformFile pickedFile = result?.SingleFile;

            if (pickedFile == null)
            {
                // Cancelling the picker is reported by throwing rather than by returning null, so
                // callers only ever receive a usable file.
                throw new DocumentEditingAbortedException();
            }

            return pickedFile;
        }

        private async Task<IDocumentFile> CheckPickedFileExtension(ICrossPlatformFile pickedFile,
            IDocumentFile originalDocumentFile)
        {
            // compare file type
            string pickedFileExtension = pickedFile.GetExtensionWithoutDot();
            string originalFileExtension = originalDocumentFile.File.GetExtensionWithoutDot();
            // For example, "PDF" and "pdf" count as the same type and go straight through, while
            // "docx" against "doc" falls through to the checks below.
            if (string.Equals(pickedFileExtension, originalFileExtension, StringComparison.OrdinalIgnoreCase))
            {
                return new PickedDocumentFile(originalDocumentFile, pickedFile);
            }

            if (this._featureSet.DocumentExtensionChanging.IsAvailable)
            {
                // ask user if he wants to switch doc extension
                string message = string.Format(Strings.Strings.SwitchDocumentExtension, originalFileExtension.ToUpperInvariant(), pickedFileExtension.ToUpperInvariant());
                // Only the Yes callback sets this flag, and it is read after the dialog has been
                // awaited, so any other way of closing leaves it false.
                bool changeFileExtension = false;
                DialogViewModel dialog = DialogBuilder.CreateDialog(Strings.Strings.DialogHintTitle, message)
                    .WithPositiveAction(Strings.Strings.DialogYesButtonText, () => changeFileExtension = true)
                    .WithNegativeAction(Strings.Strings.DialogNoButtonText)
                    .Build();

                await _windowManager.ShowDialogAsync(dialog);

                if (changeFileExtension)
                {
                    return new PickedDocumentFile(originalDocumentFile, pickedFile);
                }
                // Declining keeps the original type, so nothing is uploaded.
                throw new DocumentEditingAbortedException();
            }
            else
            {
                string message2 = string.Format(Strings.Strings.SwitchDocumentExtensionNotPossible, originalFileExtension.ToUpperInvariant());
                // This dialog only informs the user and offers no choice, because the feature set
                // forbids changing the extension.
                await _windowManager.ShowDialogAsync(Strings.Strings.DialogHintTitle, message2);
                throw new DocumentEditingAbortedException();
            }
        }
    }
}

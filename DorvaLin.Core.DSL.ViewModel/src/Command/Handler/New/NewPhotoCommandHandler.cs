/*
 * Creates archive documents from photos the user picks. It first checks that the document object
 * type exists and can be created, and that archive document creation is currently available. A
 * single photo is handed to a separate archive-document new command. Several photos are created
 * and saved here one by one behind a cancelable progress popup. The upload entries keep a cursor
 * and the saved objects across attempts, so a failure can be retried from the entry that failed or
 * rolled back by deleting the documents already saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New {
    /// <summary>
    /// A command handler implementation which deals with creating photos on the mobile device and uploading them as archive documents.
    /// </summary>
    [HandlerForCommand("dorvalin.internal.new_photo")]
    public class NewPhotoCommandHandler : CommandHandler<NewPhotoCommandParameters> {

        /// <summary>
        /// Records failures from the multi-photo upload and from rollback deletions.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<NewPhotoCommandHandler>();

        /// <summary>
        /// Queried for the document object type definition by both CanExecute and ExecuteAsync.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        /// <summary>
        /// Checked in ExecuteAsync before the picker opens, so the user never picks photos that
        /// cannot be uploaded.
        /// </summary>
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IWindowManager _windowManager;
        private readonly ICrossFilePicker _filePicker;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;
        private readonly IDataObjectRepository _dataObjectRepository;

        public NewPhotoCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet, IWindowManager windowManager, ICrossFilePicker filePicker, ICommandHandlerFactory commandHandlerFactory, IPopupViewModelFactory popupViewModelFactory, ICoreDataObjectFactory coreDataObjectFactory, IDataObjectInitializerFactory dataObjectInitializerFactory, IDataObjectRepository dataObjectRepository) {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _availabilitySet = availabilitySet;
            _windowManager = windowManager;
            _filePicker = filePicker;
            _commandHandlerFactory = commandHandlerFactory;
            _popupViewModelFactory = popupViewModelFactory;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dataObjectInitializerFactory = dataObjectInitializerFactory;
            _dataObjectRepository = dataObjectRepository;
        }

        /// <summary>
        /// Reports Executable only when a document definition exists and allows creation.
        /// Availability is not checked here, so a missing connection surfaces as an error dialog
        /// during execution instead.
        /// </summary>
        public override CommandCanExecuteState CanExecute() {
            return _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Document, out var documentDefinition) && documentDefinition.CanCreate
                       ? CommandCanExecuteState.Executable
                       : CommandCanExecuteState.NotExecutable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default) {
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Document, out var documentDefinition) || !documentDefinition.CanCreate) {
                // Should not happen, but still handle it correctly anyway.
                return CommandResult.Failure;
            }

            if (!_availabilitySet.ArchiveDocumentCreationAvailable) {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection).ConfigureAwait(false);
                return CommandResult.Failure;
            }

            // Without parameters or an explicit mode, every pick mode is offered.
            var filePickMode = Parameters?.FilePickMode ?? FilePickMode.All;

            // The command definition's label, if any, is passed to the picker as its title.
            var filePickerResult = await InteractableTaskExecutor.YieldAndAwaitAsync(_filePicker.ChoosePhoto(Definition?.Label, filePickMode)).ConfigureAwait(false);

            // A null result, null file list or empty selection all end the command as Failure
            // before anything is created.
            var pickedFiles = filePickerResult?.Files?.ToArray();
            if (pickedFiles == null || pickedFiles.Length == 0) {
                return CommandResult.Failure;
            }

            // Two or more files take the batch path; exactly one delegates to the new command. The
            // single-file path uses the mode reported back by the picker, not the requested one,
            // to decide on the follow-up prompt.
            return pickedFiles.Length > 1
                       ? await CreateMultipleDocumentsAsync(documentDefinition.ObjectType, pickedFiles).ConfigureAwait(false)
                       : pickedFiles.Length == 1
                           ? await ExecuteNewCommandForSingleDocumentAsync(documentDefinition.ObjectType, pickedFiles.First(), filePickerResult.FilePickMode).ConfigureAwait(false)
                           : // Shouldn't happen
                           CommandResult.Failure;
        }

        /// <summary>
        /// Runs the archive-document new command once with the document object type and the same
        /// initialization parameters the batch path builds. The navigation flag is only overwritten
        /// when this command's own parameter carries a value; otherwise the other command's default
        /// stays.
        /// </summary>
        private async Task<CommandResult> ExecuteNewCommandForSingleDocumentAsync(ObjectType documentObjectType, ICrossPlatformFile file, FilePickMode filePickMode) {
            var initializationParameters = CreateInitializationParameters(file);
            var commandResult = await _commandHandlerFactory.ExecuteOnceAsync("smartdesign.document.new_archive_document", ExecutionContext, (NewCommandParameters parameters) => {
                parameters.ObjectTypeToCreate = documentObjectType;
                parameters.InitializationParameters = initializationParameters;
                if (Parameters?.NavigateToRecordAfterCreation != null) {
                    parameters.NavigateToRecordAfterCreation = Parameters.NavigateToRecordAfterCreation.Value;
                }
            }).ConfigureAwait(false);

            // Returns the first document's result regardless of whether more photos are taken
            // afterwards. The prompt appears only after a successful creation in camera-multiple
            // mode.
            if (commandResult.State == CommandResultState.Success && filePickMode == FilePickMode.PhotoFromCameraMultiple) {
                await AskForNextPhotoAsync().ConfigureAwait(false);
            }
            return commandResult;
        }

        /// <summary>
        /// A positive answer re-executes this same command id in camera-multiple mode, forwarding
        /// the initialization parameters and navigation flag. The chain repeats as long as each
        /// creation succeeds and the user keeps answering yes. The nested command's result is
        /// discarded.
        /// </summary>
        private async Task AskForNextPhotoAsync() {
            var dialogResult = await _windowManager.ShowDialogAsync(DialogBuilder.CreateDialog(Definition?.Label, Strings.DialogWantToTakeMorePhoto).WithPositiveAction(Strings.DialogYesButtonText).WithNegativeAction(Strings.DialogNoButtonText).Build()).ConfigureAwait(false);

            if (dialogResult == DialogResult.Positive) {
                await _commandHandlerFactory.ExecuteOnceAsync("dorvalin.internal.new_photo",
                                                              ExecutionContext,
                                                              (NewPhotoCommandParameters parameters) => {
                                                                  parameters.FilePickMode = FilePickMode.PhotoFromCameraMultiple;
                                                                  parameters.InitializationParameters = Parameters?.InitializationParameters;
                                                                  parameters.NavigateToRecordAfterCreation = Parameters?.NavigateToRecordAfterCreation;
                                                              }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// One token source and one entries cursor live across all attempts. Because Advance runs
        /// only after a successful save, a retry resumes at the entry that failed. For example,
        /// with five photos where the third fails, the retry restarts at index 2, and entries 0 and
        /// 1 keep their saved objects and are not created again.
        /// </summary>
        private async Task<CommandResult> CreateMultipleDocumentsAsync(ObjectType documentObjectType, IEnumerable<ICrossPlatformFile> pickedFiles) {
            var cancellationTokenSource = new CancellationTokenSource();
            var entries = new DocumentUploadEntries(pickedFiles);

            while (entries.HasUnprocessedEntries) {

                try {
                    return await CreateMultipleDocumentsWithProgressAsync(documentObjectType, entries, cancellationTokenSource).ConfigureAwait(false);
                } catch (Exception ex) {
                    // The failing entry never receives its CoreDataObject, because UpdateAsync
                    // threw. So this is the only cleanup for a main object that was saved without
                    // its file.
                    if (ex is SaveException saveException && saveException.MainDataObjectWasSaved) {
                        // Delete document because the document file couldn't be uploaded.
                        await DeleteDocumentAsync(saveException.MainCoreDataObject).ConfigureAwait(false);
                    }
                    if (ex is SaveInterruptedException) {
                        // Streaming from the gallery is unreliable on some platforms. Therefore, a file gets saved into the local cache before trying to upload it.
                        // If the upload is interrupted by a connection issue, it's likely that the chosen photo is no longer available.
                        // Then there's nothing we can do to restore the command successfully without starting all over.
                        // Therefore, stop the whole process to prevent weird side effects.
                        await DeleteCreatedDocumentsAsync(entries).ConfigureAwait(false);
                        return CommandResult.Failure;
                    }

                    // Exceptions other than an interrupted save are logged before the user chooses
                    // between retry and cancel.
                    Logger.Error("Failed creating document.", ex);

                    // Cancel deletes every document saved by earlier entries. Retry falls through
                    // to the loop, which shows a fresh popup and continues from the current entry.
                    if (!await AskForRetryingFailedUpload().ConfigureAwait(false)) {
                        await DeleteCreatedDocumentsAsync(entries).ConfigureAwait(false);
                        return CommandResult.Failure;
                    }

                    // Nothing to do.
                    // => Retry loop.
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// The popup is closed and a screen reload is started in every case. Any exception still
        /// propagates to the retry loop in CreateMultipleDocumentsAsync. The reload is not awaited.
        /// </summary>
        private async Task<CommandResult> CreateMultipleDocumentsWithProgressAsync(ObjectType documentObjectType, DocumentUploadEntries entries, CancellationTokenSource cancellationTokenSource) {
            // Show popup to display progress.
            var uploadProgressPopup = ShowUploadProgressPopup(entries.Count, cancellationTokenSource);
            try {
                await CreateAndSaveDocumentsAsync(documentObjectType, uploadProgressPopup, entries, cancellationTokenSource).ConfigureAwait(false);

                return CommandResult.Success;
            } finally {
                uploadProgressPopup.Close();

                // "Refresh" screen.
                _windowManager.ReloadAsync().Forget();
            }
        }

        /// <summary>
        /// The popup's total is the file count. Cancelling it cancels the shared token source,
        /// which is also handed to each UpdateAsync call.
        /// </summary>
        private ProgressPopup ShowUploadProgressPopup(int fileCount, CancellationTokenSource cancellationTokenSource) {
            var progressPopup = ProgressPopupBuilder.CreateWithCaption(Strings.UploadInProgressUploadTitle).WithTotalProgressCount(fileCount).MakeCancelable(cancellationTokenSource.Cancel).Build(_popupViewModelFactory, _windowManager);
            progressPopup.Show();
            return progressPopup;
        }

        /// <summary>
        /// Progress is reported before each save with the zero-based index and file name. With
        /// three files, the steps are: show 0, save, advance to 1; show 1, save, advance to 2; show
        /// 2, save. Advance then returns false and the loop breaks, leaving CurrentIndex on the
        /// last entry.
        /// </summary>
        private async Task CreateAndSaveDocumentsAsync(ObjectType documentObjectType, ProgressPopup uploadProgressPopup, DocumentUploadEntries entries, CancellationTokenSource cancellationTokenSource) {
            while (entries.HasUnprocessedEntries) {
                uploadProgressPopup.UpdateProgress(entries.CurrentIndex, entries.CurrentEntry.File.Name);

                await CreateAndSaveDocumentAsync(documentObjectType, entries.CurrentEntry, cancellationTokenSource).ConfigureAwait(false);

                if (!entries.Advance()) {
                    break;
                }
            }
        }

        /// <summary>
        /// Builds a new editable object and runs the archive-document initializers for this
        /// command's in-app id with the file's parameters. It then saves it and stores the returned
        /// object on the entry, so a later rollback can find it. The entry is assigned only after a
        /// successful save.
        /// </summary>
        private async Task CreateAndSaveDocumentAsync(ObjectType documentObjectType, DocumentUploadEntry entry, CancellationTokenSource cancellationTokenSource) {
            var coreDataObject = _coreDataObjectFactory.CreateNewForEditing(documentObjectType);

            var initializerCollection = _dataObjectInitializerFactory.CreateArchiveDocumentInitializers(documentObjectType, Definition.InAppId);
            var parameters = CreateInitializationParameters(entry.File);
            await initializerCollection.InitializeDataObjectAsync(coreDataObject, parameters).ConfigureAwait(false);
            entry.CoreDataObject = await _dataObjectRepository.UpdateAsync(coreDataObject, false, cancellationTokenSource).ConfigureAwait(false);
        }

        /// <summary>
        /// Only entries that received a saved object are deleted; the entry that threw is handled
        /// in the catch block.
        /// </summary>
        private async Task DeleteCreatedDocumentsAsync(DocumentUploadEntries entries) {
            foreach (var coreDataObject in entries.GetUploadedCoreDataObjects()) {
                await DeleteDocumentAsync(coreDataObject).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Objects without a GGUID are skipped. Deletion errors are logged and swallowed so a
        /// rollback continues with the remaining documents.
        /// </summary>
        private async Task DeleteDocumentAsync(ICoreDataObject coreDataObject) {
            try {
                if (coreDataObject.GGUID != null) {
                    await _dataObjectRepository.DeleteAsync(coreDataObject).ConfigureAwait(false);
                }
            } catch (Exception ex) {
                Logger.Error("Failed deleting created document file.", ex);
            }
        }

        /// <summary>
        /// Only the positive (retry) answer returns true; any other dialog result counts as cancel.
        /// </summary>
        private async Task<bool> AskForRetryingFailedUpload() {
            var dialogResult = await _windowManager.ShowDialogAsync(DialogBuilder.CreateDialog(Strings.ErrorTitle, Strings.ErrorMessageSaveFailed).WithPositiveAction(Strings.DialogRetry).WithNegativeAction(Strings.DialogCancel).Build()).ConfigureAwait(false);
            return dialogResult == DialogResult.Positive;
        }

        /// <summary>
        /// Starts from this command's own initialization parameters and adds a stream provider over
        /// the picked file. The keyword field is set only when the file has a non-empty name, and
        /// the file type field only when GetGwFileType returns a non-empty value.
        /// </summary>
        private IDataObjectInitializationParameters CreateInitializationParameters(ICrossPlatformFile file) {
            var builder = new DataObjectInitializationParametersBuilder(Parameters?.InitializationParameters).SetStreamProvider(new VelreRa.Data.GenericFileStreamProvider(file));

            if (!string.IsNullOrEmpty(file.Name)) {
                builder.SetFieldValue(FieldNames.Keyword, file.GetNameWithoutExtension());
            }

            var gwFileType = file.GetGwFileType();

            if (!string.IsNullOrEmpty(gwFileType)) {
                builder.SetFieldValue(FieldNames.Document.FileType, gwFileType);
            }

            return builder.Build();
        }

        #region DocumentUploadEntries

        /// <summary>
        /// Cursor over one entry per picked file, kept across retry attempts so processing resumes
        /// where it stopped.
        /// </summary>
        private class DocumentUploadEntries {
            private readonly DocumentUploadEntry[] _entries;

            public int CurrentIndex { get; private set; } = 0;

            /// <summary>
            /// Advance never moves past the last index, so this stays true after the last entry is
            /// processed and is false only for an empty list. The save loop therefore ends through
            /// Advance returning false.
            /// </summary>
            public bool HasUnprocessedEntries => CurrentIndex < Count;

            /// <summary>
            /// Indexes the array directly; on an empty list this throws, and the batch path only
            /// builds lists of at least two files.
            /// </summary>
            public DocumentUploadEntry CurrentEntry => _entries[CurrentIndex];

            public int Count => _entries.Length;

            public DocumentUploadEntries(IEnumerable<ICrossPlatformFile> files) {
                _entries = files.Select(file => new DocumentUploadEntry(file)).ToArray();
            }

            /// <summary>
            /// Stops at the last entry without moving. For example, with Count 3 and CurrentIndex 2
            /// it returns false and the index stays 2.
            /// </summary>
            public bool Advance() {
                if (CurrentIndex >= Count - 1) {
                    return false;
                }
                CurrentIndex += 1;
                return true;
            }

            /// <summary>
            /// Evaluated lazily; entries not yet saved, or whose save threw, have a null object and
            /// are filtered out.
            /// </summary>
            public IEnumerable<ICoreDataObject> GetUploadedCoreDataObjects() {
                return _entries.Select(entry => entry.CoreDataObject).Where(coreDataObject => coreDataObject != null);
            }
        }

        /// <summary>
        /// Pairs a picked file with the object returned by its save, which stays null until that
        /// save succeeds.
        /// </summary>
        private class DocumentUploadEntry {
            public ICrossPlatformFile File { get; }

            public ICoreDataObject CoreDataObject { get; set; }

            public DocumentUploadEntry(ICrossPlatformFile file) {
                File = file;
            }
        }

        #endregion
    }
}

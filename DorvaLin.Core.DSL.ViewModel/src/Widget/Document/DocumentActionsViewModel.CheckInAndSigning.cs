/*
 * Drives the document widget's edit, check-in and signing actions, and decides which of those
 * actions the user can see. CreateActions builds the whole action list with every entry hidden.
 * UpdateActionStatesAsync then hides everything again and shows only the entries that fit the
 * current edit, download and upload state. Check-in, checkout, export and signing calls go through
 * _documentFileService, _documentFileEditStrategy and _documentFileListService, and most of them
 * share the token from _cancellationTokenSource. As an IArchiveDocumentFileOpeningHook, it lets a
 * file opened from outside replace this document's working copy, either automatically or after the
 * user confirms in a dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using VelreRa.Web;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Features.FileActivation;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Files.Document;
using static DorvaLin.Core.DSL.ViewModel.DslLogging;
using static LorleRix.DomainEntity.FieldNames.Document;
using static DorvaLin.Core.Framework.Toast.ToastSeverity;
using DorvaLin.Core.DSL.ViewModel.Features.Documents;
using DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing;
using DorvaLin.Core.Framework;
using LorleRix.DomainEntity;

using VelreRa.Logging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document {
    public sealed partial class DocumentActionsViewModel : WidgetViewModel, IArchiveDocumentFileOpeningHook {
        private static readonly ILogger
            Logger = LogManager.Get<DocumentActionsViewModel>();

        /// <summary>
        /// Casts the edit strategy's SaveDownloadingFile to IDocumentFile, which throws if it is
        /// some other type, and hands it to the two-argument CheckinDocument with the service's
        /// plain CheckinAsync as the upload step.
        /// </summary>
        private async Task CheckinDocument() {
            await CheckinDocument((IDocumentFile)_documentFileEditStrategy.SaveDownloadingFile, _documentFileService.CheckinAsync);
        }

        /// <summary>
        /// True only when AutoVersion is set and the Comment field does not already hold the
        /// localized automatic-edit comment text. A document whose comment already equals that text
        /// therefore yields false.
        /// </summary>
        private bool ShouldUpdateCommentField {
            get {
                return CoreDataObject[AutoVersion].GetValue<bool>() && !Strings.DocumentActionAutomaticEditComment.Equals(CoreDataObject[Comment].GetValue<string>());
            }
        }

        /// <summary>
        /// Runs PrepareCommentEditingAsync before the dialog is built from CoreDataObject, then
        /// waits for the modal input request to finish.
        /// </summary>
        private async Task UpdateCommentField() {
            await PrepareCommentEditingAsync();

            var commentFieldDialog = await CrmDocumentCommentDialogViewModel.GetOrThrowAsync(CoreDataObject, this, _context);

            await RequestModalInputAsync(commentFieldDialog);
        }

        /// <summary>
        /// The lookup does not clear the checked-out file record when no entry is found. The
        /// entry's file is then checked in, with the external file uploaded in its place.
        /// </summary>
        private async Task CheckInAlternativeFile(ICrossPlatformFile file) {
            var documentFileEditingEntry = await _documentFileEditStrategy.TryGetDocumentBeingEditedAsync(coreDataObject: CoreDataObject, shouldClearCheckedOutFileIfNotFound: false);

            await CheckinDocument(documentFileEditingEntry.File, documentFile => _documentFileService.CheckInAlternativeFileAsync(documentFile, file));
        }

        /// <summary>
        /// Uses the shared token, so cancelling _cancellationTokenSource also stops this check.
        /// </summary>
        private async Task CheckRemotelyUnlockedWorkingCopyAsync() {
            await _documentFileService.CheckRemotelyUnlockedWorkingCopyAsync(_checkedOutFile, _cancellationTokenSource.Token);
        }

        // ReSharper disable once UnusedMethodReturnValue.Local
        private async Task EnsureNotUnlockedRemotelyBeforeCheckinAsync(IDocumentFile documentFile) {
            await _documentFileService.EnsureNotUnlockedRemotelyBeforeCheckin(documentFile, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Returns false as soon as the export fails. documentFile is changed only after a
        /// successful export, when it is given this widget's CoreDataObject so that later steps see
        /// the same data object.
        /// </summary>
        private async Task<bool> ExportWorkingCopyAsync(IDocumentFile documentFile) {
            var result = await _documentFileService.TryExportWorkingCopyAsync(documentFile, _cancellationTokenSource.Token);
            if (result == false) {
                return false;
            }

            documentFile.CoreDataObject = CoreDataObject;

            return true;
        }

        /// <summary>
        /// True only for a non-null read-only file that is an archive file with FileType "pdf",
        /// compared case-insensitively. For example "PDF" passes and "pdfx" does not.
        /// </summary>
        private bool Signable {
            get {
                return _readOnlyFile != null && _readOnlyFile.IsArchiveFile && string.Equals(_readOnlyFile.FileType, "pdf", StringComparison.OrdinalIgnoreCase);
            }
        }

        private async Task SignDocumentAsync() {
            if (Signable == false) {
                return;
            }

            var pdfDocument = ThePdfDocument / _context;
            // These guards run before any request is sent. The PDF document and the read-only file
            // must exist, the file must already be downloaded, and both must point to this
            // widget's CoreDataObject, compared with !=.
            if (pdfDocument == null) throw new NullReferenceException();
            if (_readOnlyFile == null) throw new NullReferenceException();
            if (_readOnlyFile.Downloaded() == false) throw new InvalidOperationException("Document must be downloaded");
            if (pdfDocument.CoreDataObject != CoreDataObject) throw new InvalidOperationException("Core data objects from widget and document must be the same");
            if (_readOnlyFile.CoreDataObject != CoreDataObject) throw new InvalidOperationException("Core data objects from widget and read-only file must be the same");

            // When IsSignableAsync reports false, signing ends here without any checkout and
            // without an error.
            var isSignable = await IsSignableAsync(pdfDocument);
            if (isSignable == false) {
                return;
            }

            // Uses CancellationToken.None, so cancelling _cancellationTokenSource does not abort
            // opening the signable file.
            var signableDocument = await _documentFileListService.OpenSignableFileAsync(CoreDataObject, _readOnlyFile, CancellationToken.None);
            var viewModel = SignatureViewModel.Create(pdfDocument, signableDocument, _context);

            await CheckoutSignableDocument();
        }

        /// <summary>
        /// Builds a request to fdmanager/getDocTokenInfo under the API URL read from a context
        /// string. Its query parameters come from the current user's code, the PDF document's
        /// ErpId, CompanyCode, Type and Guid fields, and the read-only file's GUID and bare file
        /// name. grabar and incremental are both sent as "0", and JSON is requested.
        /// </summary>
        private async Task<bool> IsSignableAsync(ICrossDocument pdfDocument) {
            if (pdfDocument == null) throw new NullReferenceException();
            if (_readOnlyFile == null) throw new NullReferenceException();

            var responseData = await _xrmProvider.SendRequestWithResponseContentAsync(new HttpRequest() {
                Url = UrlUtils.AppendPathToUrl(_context.GetString("TORRIREL_API_URL"), "fdmanager/getDocTokenInfo").AddParameters(new Dictionary<string, string>() {
                    {"strUserCode", _context.GetValue<SystemUserConfiguration>().Code },
                    {"iErpId", pdfDocument.CoreDataObject[MetadataConstants.DocumentFields.ErpId].GetValue<string>()},
                    {"iCompanyCode", pdfDocument.CoreDataObject[MetadataConstants.DocumentFields.CompanyCode].GetValue<string>()},
                    {"iTypeFoOrderDoc", pdfDocument.CoreDataObject[MetadataConstants.DocumentFields.Type].GetValue<string>()},
                    {"iIdOrderDoc", pdfDocument.CoreDataObject[MetadataConstants.DocumentFields.Guid].GetValue()},
                    {"iIdDocFile", _readOnlyFile.FileGuid},
                    {"grabar", "0"},
                    {"incremental", "0"},
                    {"fakefilename", Path.GetFileName(_readOnlyFile.File.Name)}
                }),
                Accept = DorvaLin.Core.Framework.Web.ContentTypes.Json
            });
            return false;
        }

        /// <summary>
        /// Checks out _checkedOutFile through the edit strategy, not _signableDocumentFile, using
        /// the shared cancellation token.
        /// </summary>
        private async Task CheckoutSignableDocument() {
            await _documentFileEditStrategy.CheckoutDocumentAsync(
                _checkedOutFile,
                _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Sends the check-in through the main-thread dispatcher, so callers on any thread end up
        /// running it on the main thread.
        /// </summary>
        private async Task SaveSignedDocumentAsync() {
            await _mainThreadDispatcher.EnsureExecutionOnMainThreadAsync(async () => {
                await CheckinDocument();
            });
        }

        /// <summary>
        /// Like SaveSignedDocumentAsync, this routes the signable-file discard through the
        /// main-thread dispatcher.
        /// </summary>
        private async Task DiscardDocumentToSignAsync() {
            await _mainThreadDispatcher.EnsureExecutionOnMainThreadAsync(DiscardSignableDocumentAsync);
        }

        /// <summary>
        /// Does nothing when no signable file is registered, so calling it twice is harmless.
        /// Otherwise it detaches the StateChanged handler before dropping the reference, so the
        /// file stops notifying this view model.
        /// </summary>
        private void UnregisterSignableDocument() {
            if (_signableDocumentFile == null) { return; }

            _signableDocumentFile.StateChanged -= StateChanged;

            _signableDocumentFile = null;
        }

        public DocumentActions Actions { get; }

        /// <summary>
        /// The list is cleared and refilled inside one BatchActionChanges scope, in a fixed order.
        /// CreateAndAddAction leaves every action hidden. Downloading and Uploading get no commands
        /// and only act as status entries. Long tap opens the app chooser for Open actions and
        /// passes true for Edit actions. Discard and Unlock both run DiscardDocumentEdit.
        /// </summary>
        private void CreateActions() {
            using (Actions.BatchActionChanges()) {
                Actions.Clear();
                _actionDownloadAndOpen = CreateAndAddAction(Strings.DocumentActionDownloadAndOpen,
                    LaunchDocumentAsync,
                    LaunchDocumentWithAppChooserAsync);
                _actionDownloading = CreateAndAddAction(Strings.DocumentActionDownloading);
                _actionOpen = CreateAndAddAction(Strings.DocumentActionOpen,
                    LaunchDocumentAsync,
                    LaunchDocumentWithAppChooserAsync);
                _actionDownloadAndEdit = CreateAndAddAction(Strings.DocumentActionDownloadAndEdit,
                    () => DownloadAndEditDocument(false),
                    () => DownloadAndEditDocument(true));
                _actionEdit = CreateAndAddAction(Strings.DocumentActionEdit,
                    () => EditDocument(false),
                    () => EditDocument(true));
                _actionSave = CreateAndAddAction(Strings.DocumentActionSaveChanges, SaveDocument);
                _actionUploading = CreateAndAddAction(Strings.DocumentActionUploading);
                _actionDiscard = CreateAndAddAction(Strings.DocumentActionDiscardChanges, DiscardDocumentEdit);
                _actionUnlock = CreateAndAddAction(Strings.DocumentActionUnlock, DiscardDocumentEdit);
                _actionSign = CreateAndAddAction(Strings.DocumentActionSign, SignDocumentAsync);
            }
        }

        /// <summary>
        /// Either delegate may be null; both are wrapped in AsyncCommand as given. Every action
        /// starts with Visibility false and is appended to Actions.
        /// </summary>
        private DocumentActionViewModel CreateAndAddAction(string title,
            Func<Task> tapFunction = null,
            Func<Task> longTapFunction = null) {
            var action = new DocumentActionViewModel(title,
                new AsyncCommand(tapFunction),
                _mainThreadDispatcher,
                new AsyncCommand(longTapFunction)) { Visibility = false };
            Actions.Add(action);

            return action;
        }

        /// <summary>
        /// Hides all actions first, so each call starts from nothing shown. When there is no
        /// read-only file, a document file is created from CoreDataObject just to query its state.
        /// Example: an edited file whose last known state is not shown as checked out, downloaded
        /// and not revertible ends up showing Unlock and Save, plus Sign when Signable.
        /// </summary>
        private async Task UpdateActionStatesAsync() {
            SetAllActionVisibility(false);

            var documentFile = _readOnlyFile ?? _documentFileService.CreateDocumentFile(CoreDataObject);
            var isDownloaded = documentFile.Downloaded();
            var fileInfo = await _documentFileEditStrategy.TryGetDocumentBeingEditedAsync(coreDataObject: CoreDataObject, shouldClearCheckedOutFileIfNotFound: false);
            var lastKnownDocumentFile = fileInfo.File;
            var isCheckedOut = false;
            if (lastKnownDocumentFile != null) {
                isCheckedOut = _documentFileService.ShowCheckedOutState(lastKnownDocumentFile.State);

                if (isCheckedOut) { // NOTE: IsBeingUploaded is not sufficient, since the file could be uploading for checkin or for unlocking, so I'm using the last known state for the file.
                    _actionUploading.Visibility = true;
                } else {
                    // Unlock takes Discard's place when the downloaded file's edit cannot be
                    // reverted. Only one of the two is ever shown.
                    if (isDownloaded &&
                        !_documentFileService.CanRevertFileEdit(documentFile)) {
                        _actionUnlock.Visibility = true;
                    } else {
                        _actionDiscard.Visibility = true;
                    }

                    _actionSave.Visibility = true;
                    if (Signable) { _actionSign.Visibility = true; }
                }
            } else if (documentFile
                .ShowBeingDownloadedState(ancestorsUpdated: false, ignoreIfFileIsAlreadyDownloaded: true)) {
                _actionDownloading.Visibility = true;
            } else if (isDownloaded) {
                // The file is downloaded and not being edited, so Open is always shown. With
                // sharing supported, it adds low-priority Edit when an editing lock is not
                // permitted, otherwise Sign when Signable, otherwise low-priority DownloadAndEdit.
                _actionOpen.Visibility = true;
                if (documentFile.SharingSupported) {
                    if (documentFile.EditingLockNotPermitted()) {
                        _actionEdit.LowerPriority = true;
                        _actionEdit.Visibility = true;
                    } else if (Signable) { _actionSign.Visibility = true; }
                    else {
                        _actionDownloadAndEdit.LowerPriority = true;
                        _actionDownloadAndEdit.Visibility = true;
                    }
                }
            } else {
                // Reached only when the file is neither edited, downloading nor downloaded.
                _actionDownloadAndOpen.Visibility = true;
            }
        }

        /// <summary>
        /// Yields null when CoreDataObject is null.
        /// </summary>
        GUID IArchiveDocumentFileOpeningHook.Guid => CoreDataObject?.GGUID;

        bool IArchiveDocumentFileOpeningHook.Prioritized => _inForeground;

        async Task<ArchiveDocumentFileOpeningResult> IArchiveDocumentFileOpeningHook.HandleAsync(ICrossPlatformFile file) {
            await Task.CompletedTask;

            // Acts on the external file only when this document has a file being edited. Otherwise
            // it returns ContinueProcessing and leaves the file alone.
            var fileInfo = await _documentFileEditStrategy.TryGetDocumentBeingEditedAsync(coreDataObject: CoreDataObject, shouldClearCheckedOutFileIfNotFound: false);
            if (fileInfo?.File != null) { return await HandleExternalCheckInAsync(file); }

            return ArchiveDocumentFileOpeningResult.ContinueProcessing;
        }

        private async Task<ArchiveDocumentFileOpeningResult> HandleExternalCheckInAsync(ICrossPlatformFile file) {
            // With auto check-in configured, the external file is checked in right away. Otherwise
            // the user is asked first. RequestedFinalization is returned in both branches.
            if (_context.GetValue<IAppConfiguration>().AutoCheckInAfterAlternativeExternalDocumentOpening) {
                await CheckInAlternativeFile(file);
            } else {
                // NOTE: The file can't be uploaded at this point, and no alternative file for it can be opened already, so we don't need to check to check that state.
                _context.GetValue<ICrmState>().SetPendingExternalCheckIn(true);

                var message = string.Format(Strings.DocumentManagementOpenedFileForExternalCheckInFormatString, CoreDataObject.Label);
                var dialog = new AlertDialogViewModel(
                    message: message,
                    title: CoreDataObject.Label,
                    acceptButtonTitle: Strings.DocumentConfirmCheckInButtonTitle,
                    cancelButtonTitle: Strings.DocumentDiscardCheckInButtonTitle,
                    negativeButtonTitle: Strings.ContinueEditingDocument) {
                        DisplayDismissButton = false,
                        Accepted = shouldCheckInFile => {
                            // The pending flag is cleared on any answer. The check-in is
                            // dispatched only on accept and is not awaited inside the callback.
                            _context.GetValue<ICrmState>().SetPendingExternalCheckIn(false);

                            if (shouldCheckInFile) {
                                _context.GetValue<IMainThreadDispatcher>().UnsafeEnsureExecutionOnMainThreadAsync(() => CheckInAlternativeFile(file));
                            }
                        }
                    };
                await _alertService.ShowAlertAsync(dialog);
            }

            return ArchiveDocumentFileOpeningResult.RequestedFinalization;
        }

        private async Task CheckoutCheckedOutFileAsync() {
            await _documentFileEditStrategy.CheckoutDocumentAsync(_checkedOutFile, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Saves through the edit strategy with the shared cancellation token.
        /// </summary>
        private async Task SaveEditedDocumentAsync(IDocumentFile documentFile) {
            await _documentFileEditStrategy.SaveDocumentAsync(documentFile, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// CheckOutSignableFileAsync runs as the delegate of CheckoutDocument.
        /// </summary>
        private async Task CheckoutSignableDocumentFileAsync() {
            await CheckoutDocument(() => CheckOutSignableFileAsync());
        }

        private async Task CheckOutSignableFileAsync() {
            // Uses CancellationToken.None, so this checkout ignores _cancellationTokenSource.
            await _documentFileService.CheckOutAsync(_signableDocumentFile, CancellationToken.None);
        }

        /// <summary>
        /// The discard must run before UnregisterSignableDocument, because unregistering sets
        /// _signableDocumentFile to null. The state refresh comes last, so the actions reflect the
        /// file being gone.
        /// </summary>
        private async Task DiscardSignableDocumentAsync() {
            await DiscardDocumentEdit(_signableDocumentFile);

            UnregisterSignableDocument();

            await UpdateStateAsync();
        }
    }
}

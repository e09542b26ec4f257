/*
 * Fetches, downloads, checks out, checks in and discards edits of document files, keeping each
 * file's DownloadState in step with backend results and showing an error dialog when one fails.
 * Download and checkout share ExecuteCustomDownloadAsync, which skips files that are already
 * downloaded or are not archive files, sets Downloading, runs a backend call, then sets Downloaded
 * or Failed. The progress download lets one caller in at a time through a semaphore. It watches
 * the file's state changes to show a cancelable popup and keeps that popup visible for at least
 * 500 ms. The popup, stopwatch and cancellation source are instance fields shared by these calls.
 */
using VelreRa.Storage;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Storage.Files.Document;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public class DocumentFileService : IDocumentFileService
    {
        private readonly IDocumentFileRepository _documentFileRepository;
        private readonly IBackend _backend;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly IDialogManager _dialogManager;
        /// <summary>
        /// Times how long the progress popup has been visible; started on Downloading and reset
        /// once the download finishes or fails.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// An initial count of 1 allows one progress download at a time, guarding the shared popup
        /// and token source fields.
        /// </summary>
        private readonly SemaphoreSlim _progressLoadingLock = new SemaphoreSlim(1);
        private ProgressPopup _downloadProgressPopup;
        /// <summary>
        /// Replaced on every progress download; cancelled by the popup's cancel action or after the
        /// download ends.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public DocumentFileService(
            IDocumentFileRepository documentFileRepository, 
            IBackend backend, 
            IPopupViewModelFactory popupViewModelFactory, 
            IWindowManager windowManager, 
            IDialogManager dialogManager)
        {
            _documentFileRepository = documentFileRepository;
            _dialogManager = dialogManager;
            _backend = backend;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
        }
        
        public async Task<IDocumentFile> GetReadOnlyFileAsync(ICoreDataObject coreDataObject)
        {
            return await _documentFileRepository.GetReadOnlyFile(coreDataObject.WrappedDataObject);
        }
        
        public async Task<IDocumentFile> GetCheckedOutFileAsync(ICoreDataObject coreDataObject)
        {
            return await _documentFileRepository.GetCheckedOutFile(coreDataObject.WrappedDataObject);
        }
        
        public async Task DeleteDocumentFilesAsync(ICoreDataObject coreDataObject)
        {
            await _documentFileRepository.DeleteDocumentFiles(coreDataObject.WrappedDataObject);
        }
        
        public async Task DownloadWithProgressAsync(IDocumentFile documentFile)
        {
            await _progressLoadingLock.WaitAsync();
            try
            {
                await ExecuteDocumentDownloadWithProgress(documentFile);
            }
            finally
            {
                _progressLoadingLock.Release();
            }
        }

        private async Task<IDocumentFile> ExecuteDocumentDownloadWithProgress(IDocumentFile documentFile)
        {
            // The source is created before the archive check, so even a call that returns early
            // replaces the field.
            _cancellationTokenSource = new CancellationTokenSource();
            if (!documentFile.IsArchiveFile)
            {
                return null;
            }

            // Subscribing before the download means the Downloading state set inside
            // ExecuteCustomDownloadAsync opens the popup; passing true selects the offline error
            // messages.
            documentFile.StateChanged += OnDownloadStateChanged;
            await DownloadAsync(documentFile, true, _cancellationTokenSource.Token);
            documentFile.StateChanged -= OnDownloadStateChanged;

            return documentFile;
        }

        /// <summary>
        /// Async void, so the download can return while the Downloaded or Failed branch is still
        /// awaiting the delay, and the semaphore is then released. A newer download may replace the
        /// fields in that time, which is why this branch works on captured locals.
        /// </summary>
        private async void OnDownloadStateChanged(DocumentFileDownloadState state)
        {
            switch (state)
            {
                case DocumentFileDownloadState.Downloading:
                    ShowDocumentProgressPopup();
                    _stopwatch.Start();
                    break;

                case DocumentFileDownloadState.Downloaded:
                case DocumentFileDownloadState.Failed:
                    _stopwatch.Stop();
                    var finishedPopup = _downloadProgressPopup;
                    var finishedTokenSource = _cancellationTokenSource;
                    // Started before Reset so it reads this download's elapsed time; for example,
                    // a download that ends after 120 ms keeps the popup open for another 380 ms.
                    var keepOpen = KeepPopUpOpenLongEnoughToBeClosedOnAndroid();
                    _stopwatch.Reset();
                    await keepOpen;
                    finishedTokenSource?.Cancel();
                    finishedPopup?.Close();
                    // Clears the field only if no newer popup has replaced it during the delay.
                    if (_downloadProgressPopup == finishedPopup)
                    {
                        _downloadProgressPopup = null;
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Any run of 500 ms or more returns at once; this must be called before the stopwatch is
        /// reset, or it always waits the full 500 ms.
        /// </summary>
        private async Task KeepPopUpOpenLongEnoughToBeClosedOnAndroid()
        {
            int elapsed = (int)_stopwatch.ElapsedMilliseconds;
            if (elapsed < 500)
            {
                await Task.Delay(500 - elapsed);
            }
        }
        
        /// <summary>
        /// The popup's cancel action is HideDocumentProgressPopup, which cancels the current token
        /// source.
        /// </summary>
        private void ShowDocumentProgressPopup()
        {
            _downloadProgressPopup = ProgressPopupBuilder.CreateWithCaption(Strings.DocumentDownloading)
                .MakeCancelable(HideDocumentProgressPopup)
                .Build(_popupViewModelFactory, _windowManager);
            _downloadProgressPopup.Show();
        }
        
        /// <summary>
        /// After a cancel the download ends as Failed without a dialog. Since the field is nulled
        /// here, the Failed handler captures null and does not close the popup a second time.
        /// </summary>
        private void HideDocumentProgressPopup()
        {
            _cancellationTokenSource?.Cancel();
            _downloadProgressPopup?.Close();
            _downloadProgressPopup = null;
        }
        
        /// <summary>
        /// Runs without a popup and reports errors with the online messages.
        /// </summary>
        public async Task DownloadAsync(IDocumentFile readOnlyDocumentFile, CancellationToken? cancellationToken = default)
        {
            await DownloadAsync(readOnlyDocumentFile, false, cancellationToken);
        }

        internal async Task DownloadAsync(IDocumentFile documentFile,  bool downloadForOffline, CancellationToken? cancellationToken)
        {
            // The backend receives the data object's GGUID cast to GUID and the file's File as the
            // target.
            await ExecuteCustomDownloadAsync(documentFile, downloadForOffline,
                async (backend, token) => await backend.DownloadDocument((GUID)documentFile.DataObject.GGUID, documentFile.File, token), cancellationToken);
        }

        /// <summary>
        /// Follows the same skip rules as download, so a file already in the Downloaded state is
        /// not checked out again.
        /// </summary>
        public async Task CheckOutAsync(IDocumentFile checkedOutDocumentFile, CancellationToken? cancellationToken = default)
        {
            await ExecuteCustomDownloadAsync(checkedOutDocumentFile, false, 
                async (backend, token) => await backend.CheckoutDocument((GUID)checkedOutDocumentFile.DataObject.GGUID, checkedOutDocumentFile.File, token), cancellationToken);
        }

        public async Task CheckInAsync(IDocumentFile checkedOutDocumentFile, CancellationToken? cancellationToken = default)
        {
            // Sets the content type from the file extension before the upload.
            checkedOutDocumentFile.File.SetContentTypeByExtension();

            try
            {
                checkedOutDocumentFile.DownloadState = DocumentFileDownloadState.Uploading;

                await _backend.CheckinDocument(
                    (GUID)checkedOutDocumentFile.DataObject.GGUID,
                    checkedOutDocumentFile.DataObject.ETag,
                    checkedOutDocumentFile.File,
                    checkedOutDocumentFile.FileType,
                    false,
                    cancellationToken);

                // Local copies are deleted only after the check-in call has returned.
                await _documentFileRepository.DeleteDocumentFiles(checkedOutDocumentFile.DataObject);
            }
            catch (RequestEntityTooLargeException)
            {
                // This exception is caught before BackendException so it gets its own message; the
                // state returns to Downloaded because the local files were not deleted. The
                // rethrow lets callers see the failure.
                checkedOutDocumentFile.DownloadState = DocumentFileDownloadState.Downloaded;
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageDocumentFileToLarge);
                throw;
            }
            catch (BackendException)
            {
                // Other backend errors are reported with the no-connection message and rethrown.
                checkedOutDocumentFile.DownloadState = DocumentFileDownloadState.Downloaded;
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageDocumentDownloadNoConnection);
                throw;
            }
        }
        
        /// <summary>
        /// The backend discard runs first; the local file is deleted only when one is passed and it
        /// is in the Downloaded state.
        /// </summary>
        public async Task DiscardEdit(GUID documentGuid, IDocumentFile documentFile = null)
        {
            await _backend.DiscardDocumentEdit(documentGuid);

            if(documentFile?.DownloadState == DocumentFileDownloadState.Downloaded)
            {
                await documentFile.DeleteAsync();
                documentFile.DownloadState = DocumentFileDownloadState.NotDownloaded;
            }
        }
        
        private async Task ExecuteCustomDownloadAsync(IDocumentFile documentFile,  bool forOffline, Func<IBackend, CancellationToken?, Task> backendFunc, CancellationToken? cancellationToken)
        {
            // Returning early leaves the state unchanged and shows no dialog.
            if (documentFile.DownloadState == DocumentFileDownloadState.Downloaded || !documentFile.IsArchiveFile)
            {
                return;
            }

            documentFile.DownloadState = DocumentFileDownloadState.Downloading;

            // An empty message means no dialog is shown, which is the case for success and for
            // cancellation.
            var errorMessage = string.Empty;
            try
            {
                await backendFunc.Invoke(_backend, cancellationToken);

                // True means success: the call was not cancelled and the file
                // exists on disk. A cancel that still returns normally ends as Failed with no
                // dialog.
                var downloadSucceeded = !(cancellationToken?.IsCancellationRequested == true) && await documentFile.File.ExistsAsync();

                documentFile.DownloadState = downloadSucceeded
                    ? DocumentFileDownloadState.Downloaded
                    : DocumentFileDownloadState.Failed;
            }
            catch (RequestCanceledException)
            {
                // A cancelled request ends as Failed, with no dialog.
                documentFile.DownloadState = DocumentFileDownloadState.Failed;
            }
            catch (IOException)
            {
                // Any IOException is reported as a lack of space to save the file.
                errorMessage = Strings.ErrorMessageNotEnoughSpaceToSaveTheFile;
                documentFile.DownloadState = DocumentFileDownloadState.Failed;
            }
            catch(NoConnectionException)
            {
                // Offline downloads get the generic download failure message; other calls ask for
                // an internet connection.
                errorMessage = forOffline
                    ? Strings.ErrorMessageFailedDocumentDownload
                    : Strings.ErrorMessageRequireInternetConnection;
                documentFile.DownloadState = DocumentFileDownloadState.Failed;
            }
            catch (Exception )
            {
                // Catches every other exception, so no error from the backend call leaves this
                // method, and the file ends as Failed.
                errorMessage = forOffline
                    ? Strings.ErrorMessageFailedDocumentDownload
                    : Strings.ErrorMessageFileDownloadFailed;
                documentFile.DownloadState = DocumentFileDownloadState.Failed;
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                _dialogManager.ShowDialog(Strings.ErrorTitle, errorMessage);
            }
        }
    }
}

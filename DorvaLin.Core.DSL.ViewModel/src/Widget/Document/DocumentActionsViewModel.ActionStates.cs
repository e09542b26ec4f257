/*
 * Decides which document actions are visible and runs the open, discard and launch flows for a
 * document. Opening first checks the connection, then takes a semaphore without waiting, so a
 * second open while one is running is dropped. Discard checks in the registered signable document
 * with a callback that deletes it from the cache, then unregisters it and refreshes state.
 * UpdateActionsStateAsync sets all ten action visibilities inside one batch. It picks exactly one
 * branch by link type, archive status, transfer state and signable registration, then applies a
 * final override when DocumentUtils.IsEditedWithOnlyOffice reports true.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Features.Documents;
using DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing;
using DorvaLin.Core.DSL.ViewModel.Features.FileActivation;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Files.Document;
using Action = System.Action;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    public sealed partial class DocumentActionsViewModel
        : WidgetViewModel, IArchiveDocumentFileOpeningHook
    {
        #region Methods
        async Task OpenDocumentAsync()
        {
            // The semaphore is only tried when the connection check passes, and the early return
            // sits outside the try, so Release runs only after a successful WaitAsync(0). A zero
            // timeout returns false at once while another open holds the semaphore.
            if (!await CheckConnectionAsync() || !await _openDocumentSemaphore.WaitAsync(0))
            {
                return;
            }

            try
            {
                // Only documents that are both editable and already downloaded go on to check-in.
                var isEditable = await EditableAndDownloaded();
                if (!isEditable)
                {
                    return;
                }

                await ExecuteWithProgressAsync(CheckinDocument);
            }
            finally
            {
                // Releasing in finally means a failing check-in still frees the semaphore;
                // otherwise every later open would be dropped.
                _openDocumentSemaphore.Release();
            }
        }

        async Task DiscardChangesAsync()
        {
            // With no registered signable document there is nothing to discard, so the call does
            // nothing.
            if (_signableDocumentFile != null)
            {
                var writable = await _signableDocumentFile.File.IsWritableAsync();
                if (!writable)
                {
                    // A read-only file stops the discard here after a hint dialog, leaving the
                    // registration and cache untouched.
                    await _windowManager.ShowDialogAsync(Strings.DialogHintTitle, Strings.DocumentActionFileCannotBeDeleted);
                    return;
                }

                await CheckinDocument(_signableDocumentFile,
                    async documentFile => { await _documentStorage.DeleteFromCacheIfNeededAsync(documentFile); });

                // The document is unregistered before the refresh, so the refresh runs with
                // _signableDocumentFile already null.
                UnregisterSignableDocument();

                await UpdateStateAsync();
            }
        }

        async Task OpenDocumentUsingLaunchActionAsync(Func<Task> launchAction)
        {
            // A document that can be opened but is not downloaded yet triggers the opener
            // notification under a progress indicator. OpenableAndDownloaded is then checked
            // again, so launchAction runs only if the file is available by then.
            if (OpenableButNotDownloaded)
            {
                await ExecuteWithProgressAsync(async () => await _archiveFileOpener.NotifyStartingOpeningFile());
            }

            if (await OpenableAndDownloaded())
            {
                await launchAction();
            }
        }

        async Task UpdateActionsStateAsync()
        {
            // The using scope is disposed on every exit, including the two early returns below.
            using (Actions.BatchActionChanges())
            {
                // External links only offer Open; every other action is hidden.
                if (_readOnlyFile.IsExternalLink)
                {
                    _actionDownloadAndOpen.Visibility = false;
                    _actionDownloading.Visibility = false;
                    _actionOpen.Visibility = true;
                    _actionDownloadAndEdit.Visibility = false;
                    _actionEdit.Visibility = false;
                    _actionDiscard.Visibility = false;
                    _actionUnlock.Visibility = false;
                    _actionSave.Visibility = false;
                    _actionUploading.Visibility = false;
                    _actionSign.Visibility = false;

                    return;
                }

                // Files that are neither external links nor archive files get no actions at all.
                if (!_readOnlyFile.IsArchiveFile)
                {
                    _actionDownloadAndOpen.Visibility = false;
                    _actionDownloading.Visibility = false;
                    _actionOpen.Visibility = false;
                    _actionDownloadAndEdit.Visibility = false;
                    _actionEdit.Visibility = false;
                    _actionDiscard.Visibility = false;
                    _actionUnlock.Visibility = false;
                    _actionSave.Visibility = false;
                    _actionUploading.Visibility = false;
                    _actionSign.Visibility = false;

                    return;
                }

                // The branches have a fixed priority: downloading, then uploading, then a
                // registered signable document, then the normal case. For example, a downloading
                // file that also has a signable document shows only the Downloading action.
                if (IsDownloading)
                {
                    _actionDownloadAndOpen.Visibility = false;
                    _actionDownloading.Visibility = true;
                    _actionOpen.Visibility = false;
                    _actionDownloadAndEdit.Visibility = false;
                    _actionEdit.Visibility = false;
                    _actionDiscard.Visibility = false;
                    _actionUnlock.Visibility = false;
                    _actionSave.Visibility = false;
                    _actionUploading.Visibility = false;
                    _actionSign.Visibility = false;
                }
                else if (IsUploading)
                {
                    _actionDownloadAndOpen.Visibility = false;
                    _actionDownloading.Visibility = false;
                    _actionOpen.Visibility = false;
                    _actionDownloadAndEdit.Visibility = false;
                    _actionEdit.Visibility = false;
                    _actionDiscard.Visibility = false;
                    _actionUnlock.Visibility = false;
                    _actionSave.Visibility = false;
                    _actionUploading.Visibility = true;
                    _actionSign.Visibility = false;
                }
                else if (_signableDocumentFile != null)
                {
                    _actionDownloadAndOpen.Visibility = false;
                    _actionDownloading.Visibility = false;
                    _actionOpen.Visibility = false;
                    _actionDownloadAndEdit.Visibility = false;
                    _actionEdit.Visibility = false;
                    _actionDiscard.Visibility = true;
                    _actionUnlock.Visibility = false;
                    _actionSave.Visibility = false;
                    _actionUploading.Visibility = false;
                    _actionSign.Visibility = false;
                }
                else
                {
                    // A favorite only counts when offline mode is enabled. For example, with
                    // offline mode off, a favorite that is not downloaded still shows Download and
                    // Open and not Open.
                    var isFavorite = IsFavorite && _settings.OfflineEnabled.Value;

                    _actionDownloadAndOpen.Visibility = OpenableButNotDownloaded && !isFavorite;
                    _actionDownloading.Visibility = false;
                    _actionOpen.Visibility = await OpenableAndDownloaded() || isFavorite;
                    _actionSign.Visibility = _signable && (_actionDownloadAndOpen.Visibility || _actionOpen.Visibility);

                    // Editing actions need both the editing feature and a writable wrapped data
                    // object; otherwise all of them are hidden.
                    if (_featureSet.DocumentEditing.IsAvailable && CoreDataObject.WrappedDataObject.Writable)
                    {
                        _actionDownloadAndEdit.Visibility = EditableButNotDownloaded;
                        _actionEdit.Visibility = await EditableAndDownloaded();

                        _actionSave.Visibility = _actionEdit.Visibility;
                        // Discard is offered to the user holding the lock, and Unlock when another
                        // user holds it.
                        _actionDiscard.Visibility = LockState == FileLockState.LockedByCurrentUser;
                        _actionUnlock.Visibility = LockState == FileLockState.LockedByOtherUser;
                        _actionUploading.Visibility = false;
                        _actionSign.Visibility = Signable && EditableButNotDownloaded;
                    }
                    else
                    {
                        _actionDownloadAndEdit.Visibility = false;
                        _actionEdit.Visibility = false;
                        _actionSave.Visibility = false;
                        _actionDiscard.Visibility = false;
                        _actionUnlock.Visibility = false;
                        _actionUploading.Visibility = false;
                        _actionSign.Visibility = false;
                    }
                }

                // This override runs after whichever branch above was taken, including the
                // downloading, uploading and signable ones. Editing, signing and unlocking are
                // always hidden here.
                if (DocumentUtils.IsEditedWithOnlyOffice(_session, CoreDataObject))
                {
                    var inUse = await EditableAndDownloaded();

                    _actionDownloadAndEdit.Visibility = false;
                    _actionEdit.Visibility = false;
                    _actionSign.Visibility = false;
                    _actionUnlock.Visibility = false;

                    // The &= can only hide Save and Discard, never show them. For example, Discard
                    // set true by the signable branch becomes false when the document is not
                    // editable and downloaded.
                    _actionSave.Visibility &= inUse;
                    _actionDiscard.Visibility &= inUse;
                }
            }
        }
        #endregion
    }
}

/*
 * Handles a document's checked-out working copy: initializing the widget for document objects,
 * checking in a file the user picks, downloading the read-only file, and deleting or saving the
 * local copy. These methods share _checkedOutFile, _readOnlyFile and the service. Check-in paths
 * go through CheckinDocument with a callback that chooses what happens to the file. Opening a
 * picked file is guarded by _openDocumentSemaphore, and ShowAskCheckinDialogAsync runs only when
 * the lock has been lost but a downloaded copy remains.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Features.FileActivation;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Files.Document;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    public sealed partial class DocumentActionsViewModel :
        WidgetViewModel,
        IArchiveDocumentFileOpeningHook
    {
        public async Task CheckinDocumentToSignAsync(IDocumentFile documentFile)
        {
            // CancellationToken.None means this check-in cannot be cancelled through
            // _cancellationTokenSource, unlike the downloads below.
            await _documentFileService.CheckInAsync(documentFile, CancellationToken.None);
        }

        private async Task SaveSignedDocumentActionAsync()
        {
            await SaveSignedDocumentAsync();
        }

        private async Task DiscardDocumentToSignActionAsync()
        {
            await DiscardDocumentToSignAsync();
        }

        private async Task DownloadReadOnlyFileAsync()
        {
            await _documentFileService.DownloadAsync(_readOnlyFile, _cancellationTokenSource.Token);
        }

        protected override async Task InitializeCoreDataObjectAsync(IContext context)
        {
            await base.InitializeCoreDataObjectAsync(context);

            _context = context;

            // Objects of any other type get no setup at all: no Changed subscription, no actions,
            // and _inForeground stays unchanged.
            if (CoreDataObject != null && CoreDataObject.ObjectTypeName == ObjectTypeNames.Document)
            {
                CoreDataObject.Changed += OnCoreDataObjectChanged;
                SetupFields();
                var currentCoreDataObject = CoreDataObject;

                // When the type field is missing, the files are built from a freshly fetched
                // object, while the Changed handler above stays attached to the original
                // CoreDataObject.
                if (TypeFieldValueMissing)
                {
                    currentCoreDataObject = await GetCoreDataObjectAsync();
                }

                await InitializeDocumentFiles(currentCoreDataObject, true);

                CreateActions();
                UpdateDescription();

                // InitiateActions is queued through the dispatcher without awaiting, so
                // initialization can finish before it runs.
                _crossDispatcher.ExecuteAndForget(InitiateActions);

                OnPropertyChanged(nameof(IsIconVisible));
                OnPropertyChanged(nameof(IsSublabelVisible));
                OnPropertyChanged(nameof(SublabelText));

                _inForeground = true;
            }
        }


        private async Task OpenDocumentAsync(ICrossPlatformFile file)
        {
            // WaitAsync(0) returns false at once if another open is in progress, so a second call
            // is dropped rather than queued. The connection check runs first, so the semaphore is
            // not taken when offline.
            if (await CheckConnectionAsync() && await _openDocumentSemaphore.WaitAsync(0))
            {
                try
                {
                    await ExecuteWithProgressAsync(async () =>
                    {
                        // Pairs the picked file with the current working copy so the check-in
                        // sends the picked content.
                        var pickedDocumentFile = new PickedDocumentFile(_checkedOutFile, file);

                        await CheckinDocument(pickedDocumentFile, documentFile => _documentFileService.CheckInAsync(documentFile));
                    });
                }
                finally
                {
                    // Releasing in finally keeps a failed check-in from blocking every later open.
                    _openDocumentSemaphore.Release();
                }
            }
        }

        private async Task ShowAskCheckinDialogAsync()
        {
            // When the document was unlocked
            if (LockState != FileLockState.LockedByCurrentUser &&
                CheckedOutFileDownloaded && HasConnection)
            {
                var dialogViewModel = DialogBuilder
                    .CreateDialog(Strings.DialogHintTitle, Strings.DocumentUnlockDetectedDialogText)
                    .WithPositiveAction(Strings.DialogSave)
                    .WithNegativeAction(Strings.DocumentActionDiscardChanges)
                    .Build();

                var dialogResult = await _windowManager.ShowDialogAsync(dialogViewModel);
                // Only Positive exports the copy. Negative or any other result skips the export,
                // but the working copy is deleted either way.
                if (dialogResult == DialogResult.Positive)
                {
                    await ExportWorkingCopyAsync(_checkedOutFile);
                }

                // Remove working copy
                await _checkedOutFile.DeleteAsync();
            }
        }

        private async Task<bool> CheckedOutFileExistsAsync()
        {
            return await _checkedOutFile.File.ExistsAsync();
        }

        private async Task DeleteSignedDataFileAsync()
        {
            // A read-only working copy stops here with a hint dialog, before anything is
            // downloaded or deleted.
            if (!await _checkedOutFile.File.IsWritableAsync())
            {
                await _windowManager.ShowDialogAsync(Strings.DialogHintTitle,
                    Strings.DocumentActionFileCannotBeDeleted);
                return;
            }

            // Unlike OpenDocumentAsync, this callback fetches the read-only file first and only
            // then deletes the working copy.
            await CheckinDocument(_checkedOutFile, async documentFile =>
            {
                await _documentFileService.DownloadAsync(_readOnlyFile, _cancellationTokenSource.Token);
                await _checkedOutFile.DeleteAsync();
            });
        }
    }
}

/*
 * Drives the editing lifecycle of the document on the widget's data object: checking in,
 * discarding a checkout, starting an edit and preparing a copy for signing. Check-in and discard
 * both end by reloading the owner form and recomputing state, so the widget reflects the server
 * change. Starting an edit is guarded by a connection check and a non-blocking semaphore, and a
 * document not yet on the device is checked out first. Signing replaces any earlier signable
 * wrapper before downloading a new one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.Files.Document;
using DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing;
using DorvaLin.Core.DSL.ViewModel.Features.FileActivation;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    public sealed partial class DocumentActionsViewModel : WidgetViewModel,  IArchiveDocumentFileOpeningHook
    {
        /// <summary>
        /// The caller supplies the actual check-in step, which runs only after the remote-unlock
        /// check has passed.
        /// </summary>
        private async Task CheckinDocument(IDocumentFile documentFile, Func<IDocumentFile, Task> checkinFunc)
        {
            try
            {
                await this.EnsureNotUnlockedRemotelyBeforeCheckinAsync(documentFile);
                await checkinFunc(documentFile);
            }
            catch (DocumentEditingAbortedException e)
            {
                // An abort from either step is logged and ends the method, so nothing below is
                // refreshed after a failed check-in.
                Logger.Warn("Document saving failed", e);
                return;
            }

            await this.ReloadOwnerForm();

            if (this.ShouldUpdateCommentField)
            {
                await this.UpdateCommentField();
            }

            // The file list is rebuilt before UpdateStateAsync, so the state is computed from the
            // reloaded files.
            await this.InitializeDocumentFiles(this.CoreDataObject, false);
            await this.UpdateStateAsync();
        }

        private async Task PrepareSigningAsync()
        {
            // The previous wrapper is unregistered before a new one replaces it.
            if (_signableDocumentFile != null)
            {
                // Unregister from old file
                UnregisterSignableDocument();
            }

            // Create signable file data wrapper
            this._signableDocumentFile = new SignableDocumentFile(_storageItemRepository, this.CoreDataObject.WrappedDataObject);

            // Register for download progress event
            this._signableDocumentFile.StateChanged += this.StateChanged;

            // Download & store
            await this.ExecuteWithProgressAsync(this.DownloadSignableDocumentAsync);

            // Will open signing applications
            await this._signableDocumentFile.CreateEditingFileAsync();
        }

        private async Task DiscardDocumentEdit()
        {
            await this.DiscardDocumentEdit(this._checkedOutFile);
        }

        private async Task DiscardDocumentEdit(IDocumentFile documentFile)
        {
            if (!await this.CheckConnectionAsync())
            {
                return;
            }

            // If another user holds the lock, discarding needs explicit confirmation; any result
            // other than Positive cancels and leaves the lock as it is.
            if (this.LockState == FileLockState.LockedByOtherUser)
            {
                DialogViewModel dialog = DialogBuilder.CreateDialog(Strings.DocumentActionUnlock, Strings.DocumentUnlockPromptDialogText)
                    .WithPositiveAction(Strings.DialogYesButtonText)
                    .WithNegativeAction(Strings.DialogCancel)
                    .Build();

                if (await ((IDialogManager)this._windowManager).ShowDialogAsync(dialog) != DialogResult.Positive)
                {
                    return;
                }
            }

            await this._documentFileService.DiscardEdit(((ICoreXrmObject)this.CoreDataObject).GGUID, documentFile);
            await this.ReloadOwnerForm();
            await this.UpdateStateAsync();
        }

        private async Task EditDocumentAsync(bool displayAppChooser)
        {
            if (!await this.CheckConnectionAsync())
            {
                return;
            }

            // A zero timeout makes WaitAsync return false at once while another edit is in
            // progress, so repeated requests are dropped rather than queued.
            if (!await this._openDocumentSemaphore.WaitAsync(0))
            {
                return;
            }

            try
            {
                if (this.EditableButNotDownloaded)
                {
                    await this.ExecuteWithProgressAsync(this.CheckoutDocument);
                }

                // This is checked again after the checkout, so the editor opens only if the
                // download actually left an editable local copy.
                if (await this.EditableAndDownloaded())
                {
                    await this._documentFileEditStrategy.InitialEditDocumentAsync(this._checkedOutFile, displayAppChooser);
                }
            }
            finally
            {
                // Releasing in finally keeps an exception from blocking every later edit.
                this._openDocumentSemaphore.Release();
            }
        }
    }
}

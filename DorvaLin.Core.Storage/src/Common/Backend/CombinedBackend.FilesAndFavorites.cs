/*
 * Routes file uploads, formatted-field content, favorite state and address images between the base
 * (remote) path and the local backend, depending on OfflineModeEnabled. When offline mode is on
 * and the base call throws NoConnectionException, file updates fall back to local storage and
 * queue a push sync of pending files. Formatted-content and address-image failures are turned into
 * dedicated exceptions instead. Dependent object updates go to the local backend first, then queue
 * a push sync of data objects.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Extensions;
using VelreRa.Storage;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using SyncScope = DorvaLin.Core.Storage.Common.Sync.SyncScope;
namespace DorvaLin.Core.Storage.Common.Backend
{
    public partial class CombinedBackend : BackendInterceptor
    {
        private async Task<DataObjectTag> UpdateDependentDataObjectUsingSync(ObjectTypeName parentObjectTypeName, GUID parentGguid, IDataObject dataObject)
        {
            // The local write happens first, so the change persists even when no connection is
            // available for syncing.
            var unsynedUpdatedDataObject = await _localBackend.UpdateDependentDataObject(parentObjectTypeName, parentGguid, dataObject);

            try
            {

                // A NoConnectionException from queuing or from the re-read is swallowed, and the
                // caller then receives the tag returned by the local update.
                await _synchronizationManager.QueueSync(new SyncConfig(SyncType.Push, Sync.SyncScope.DataObjects, SyncTrigger.DataObjectSaved));
                // Re-reads the tag so the caller gets current values instead of those returned
                // before the sync was queued.
                unsynedUpdatedDataObject =
                    await GetDataObjectTagAsync(unsynedUpdatedDataObject.ObjectTypeName, unsynedUpdatedDataObject.GGUID);
            }
            catch (NoConnectionException)
            { }

            return unsynedUpdatedDataObject;
        }

        /// <inheritdoc />
        public override async Task UpdateFile(ObjectTypeName objectTypeName, GUID gguid, string etag, ICrossPlatformFile file, string fileExtension, CancellationToken? cancellationToken = null)
        {
            // Without offline mode, connection errors from the base call propagate unchanged.
            if (!OfflineModeEnabled)
            {
                await base.UpdateFile(objectTypeName, gguid, etag, file, fileExtension, cancellationToken);
                return;
            }

            try
            {
                await base.UpdateFile(objectTypeName, gguid, etag, file, fileExtension, cancellationToken);
            }
            catch (NoConnectionException)
            {
                // only offline storage available
                await _localBackend.UpdateFile(objectTypeName, gguid, etag, file, fileExtension, cancellationToken);
                // Forget discards the task, so the method returns without waiting for the
                // pending-files sync.
                _synchronizationManager.QueueSync(
                    new SyncConfig(SyncType.Push, SyncScope.PendingFiles, SyncTrigger.DataObjectSaved)).Forget();
            }
        }

        /// <inheritdoc />
        public override async Task UpdateFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName, IStreamProvider contentStreamProvider, string etag, CancellationToken? cancellationToken = null)
        {
            if (!OfflineModeEnabled)
            {
                await base.UpdateFormattedFieldContent(objectTypeName, guid, fieldName, contentStreamProvider, etag, cancellationToken);
                return;
            }

            try
            {
                await base.UpdateFormattedFieldContent(objectTypeName, guid, fieldName, contentStreamProvider, etag, cancellationToken);
            }
            catch (NoConnectionException)
            {
                // Formatted content has no local fallback, so a connection failure is reported
                // with a dedicated exception.
                throw new Exceptions.SavingFormattedFieldContentNotPossibleException();
            }
        }

        public async Task SetIsFavorite(ObjectTypeName objectTypeName, GUID gguid, IDataObject dataObject)
        {
            var localValue = await _localBackend.GetDataObjectFavorizationState(objectTypeName, gguid);
            // Only the locally stored favorization state is consulted, and it is mapped to the
            // boolean flag.
            dataObject.IsFavorite = FavorizationStateUtils.ToIsFavorite(localValue);
        }

        /// <inheritdoc />
        /// <exception cref="Exceptions.SavingContactImageNotPossibleException">Thrown if saving the contact image resulted in a connection problem.</exception>
        public override async Task UploadAddressImage(GUID guid, IStreamProvider streamProvider, string mimeType, string eTagOfAddressRecord, CancellationToken? cancellationToken = null)
        {
            try
            {
                await base.UploadAddressImage(guid, streamProvider, mimeType, eTagOfAddressRecord, cancellationToken);
            }
            catch (NoConnectionException)
            {
                // In offline mode the connection failure becomes a dedicated exception; otherwise
                // the bare throw rethrows the original NoConnectionException with its stack trace
                // intact.
                if (OfflineModeEnabled) throw new Exceptions.SavingContactImageNotPossibleException();

                throw;
            }
        }
    }
}

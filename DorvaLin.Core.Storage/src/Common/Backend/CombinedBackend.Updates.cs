/*
 * Routes updates of data objects, dependent data objects and link saves either to the base
 * (online) backend or to the local backend. When offline editing is off, or the object type is not
 * editable under the sync configuration, each call passes straight to the base. Otherwise, if the
 * server returns its max journal id on sync and no create for the object (or its parent) is
 * pending locally, the online backend is written first and the local copy is updated after it. In
 * the other cases the local backend takes the change and a sync is queued. A NoConnectionException
 * on the online path makes the change go to the local backend instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using NoConnectionException = LorleRix.Backend.Exceptions.NoConnectionException;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public partial class CombinedBackend : BackendInterceptor
    {
        public override async Task<DataObjectTag> UpdateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed)
        {
            if (!_availabilitySet.OfflineEditAvailable || !_openSyncConfiguration.IsEditable(dataObject.ObjectTypeName))
            {
                return await base.UpdateDataObject(dataObject, tagAsRecentlyUsed);
            }

            var isServerDataPreCheckAvailable = _serverFeatureSet.SyncReturnsCurrentMaxJournalId.IsAvailable;

            // The pending-create lookup runs only when the server feature is available, because &&
            // short-circuits. An object whose create is still queued locally is then updated
            // through sync rather than online.
            var isRelatedCreatePending = isServerDataPreCheckAvailable
                && await _localBackend.IsDataObjectCreatePending(dataObject.ObjectTypeName, dataObject.GGUID);

            return isServerDataPreCheckAvailable && !isRelatedCreatePending
                ? await UpdateDataObjectUsingOnlineBackend(dataObject, tagAsRecentlyUsed)
                : await UpdateDataObjectUsingSync(dataObject);
        }

        private async Task<DataObjectTag> UpdateDataObjectUsingOnlineBackend(IDataObject dataObject, bool tagAsRecentlyUsed)
        {
            try
            {
                var dataObjectTag = await base.UpdateDataObject(dataObject, tagAsRecentlyUsed);
                // The local copy is stored only after the online update has returned. If the
                // online call throws NoConnectionException, the catch writes the change locally
                // instead.
                await _localBackend.StoreUpdatedDataObject(dataObject);
                return dataObjectTag;
            }
            catch (NoConnectionException)
            {
                // Unlike the online call, this fallback passes false for the recently-used flag,
                // so the caller's tagAsRecentlyUsed is not applied.
                return await _localBackend.UpdateDataObject(dataObject, false);
            }
        }

        private async Task<DataObjectTag> UpdateDataObjectUsingSync(IDataObject dataObject)
        {
            // The local write comes first, so the change is kept even when the sync below cannot
            // run.
            var dataObjectTag = await _localBackend.UpdateDataObject(dataObject, false);

            try
            {
                await _synchronizationManager.QueueSync(new SyncConfig(SyncType.Incremental, SyncScope.DataObjects, SyncTrigger.DataObjectSaved));
                // After the sync is queued, the tag is read again so the caller gets the current
                // state. On NoConnectionException the tag from the local write is returned
                // unchanged.
                dataObjectTag = await GetDataObjectTagAsync(dataObjectTag.ObjectTypeName, dataObjectTag.GGUID);
            }
            catch (NoConnectionException)
            {
            }

            return dataObjectTag;
        }

        public override async Task<DataObjectTag> UpdateDependentDataObject(ObjectTypeName parentObjectTypeName, GUID parentGguid, IDataObject dataObject)
        {
            if (!_availabilitySet.OfflineEditAvailable || !_openSyncConfiguration.IsEditable(dataObject.ObjectTypeName))
            {
                return await base.UpdateDependentDataObject(parentObjectTypeName, parentGguid, dataObject);
            }
            var isServerDataPreCheckAvailable = _serverFeatureSet.SyncReturnsCurrentMaxJournalId.IsAvailable;

            // Here the pending-create lookup uses the parent's type and GGUID, not the dependent
            // object's.
            var isRelatedCreatePending = isServerDataPreCheckAvailable
                && await _localBackend.IsDataObjectCreatePending(parentObjectTypeName, parentGguid);

            return isServerDataPreCheckAvailable && !isRelatedCreatePending
                ? await UpdateDependentDataObjectUsingOnlineBackend(parentObjectTypeName, parentGguid, dataObject)
                : await UpdateDependentDataObjectUsingSync(parentObjectTypeName, parentGguid, dataObject);
        }

        private async Task<DataObjectTag> UpdateDependentDataObjectUsingOnlineBackend(ObjectTypeName parentObjectTypeName, GUID parentGguid, IDataObject dataObject)
        {
            try
            {
                var dataObjectTag = await base.UpdateDependentDataObject(parentObjectTypeName, parentGguid, dataObject);
                await _localBackend.StoreUpdatedDependentDataObject(parentObjectTypeName, parentGguid, dataObject);
                return dataObjectTag;
            }
            catch (NoConnectionException)
            {
                return await _localBackend.UpdateDependentDataObject(parentObjectTypeName, parentGguid, dataObject);
            }
        }

        public override async Task SaveLinks(IReadOnlyCollection<LinkObject> linksToCreate, IReadOnlyCollection<LinkObject> linksToDelete, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            if (!_availabilitySet.OfflineEditAvailable)
            {
                await base.SaveLinks(linksToCreate, linksToDelete, cancellationToken);
                return;
            }

            // Both branches make the same base call. Only with offline editing available can a
            // failure fall back to the local backend.
            try
            {
                await base.SaveLinks(linksToCreate, linksToDelete, cancellationToken);
            }
            catch (Exception ex)
            {
                switch (ex)
                {
                    case LinkSaveBackendException linkSaveException:
                        // A LinkSaveBackendException carries per-link failures. If any of them is
                        // not a NoConnectionException, the exception is rethrown as is.
                        if (linkSaveException.AllExceptions.Any(exception => !(exception is NoConnectionException)))
                            throw;
                        // Only the failed links, the keys of CreateExceptions and
                        // DeleteExceptions, are saved locally. For example, with three links to
                        // create and one failing on no connection, only that one goes to the local
                        // backend.
                        await _localBackend.SaveLinks(linkSaveException.CreateExceptions.Keys.ToList(), linkSaveException.DeleteExceptions.Keys.ToList(), cancellationToken);
                        break;

                    case NoConnectionException _:
                        // A plain NoConnectionException sends the full create and delete lists to
                        // the local backend.
                        await _localBackend.SaveLinks(linksToCreate, linksToDelete, cancellationToken);
                        break;

                    default:
                        throw;
                }
            }
        }
    }
}

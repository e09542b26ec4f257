/*
 * Writes each kind of sync operation to its own local database handler and builds the sync id for
 * a run. Data objects are stored with the journal id from the sync state, and then their files are
 * updated. Links, sales lists and views each go to a separate handler. A view object is fetched
 * from the backend only when it has no view data, and backend failures there are logged instead of
 * thrown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Synchronization.Operation;

namespace DorvaLin.Core.Storage.OpenSync
{
    public sealed partial class OpenSyncSynchronizationProcess : IOpenSyncSynchronizationProcess
    {
        private async Task LoadViewObjectFromBackend(IViewObject viewObject, CancellationToken? cancellationToken = null)
        {
            // Skips null objects and objects that already hold view data, so no backend call is
            // made for them and existing data is never overwritten.
            if (viewObject == null || !string.IsNullOrEmpty(viewObject.GetField<string>(FieldNames.ViewObject.ViewData)))
                return;
            try
            {
                var backendViewObject = await _onlineBackend.GetViewObject(viewObject.ObjectTypeName, viewObject.GGUID, cancellationToken);
                var viewData = backendViewObject.GetField<string>(FieldNames.ViewObject.ViewData);
                // Only non-empty backend data is copied, so an empty response leaves the object
                // unchanged.
                if(!string.IsNullOrEmpty(viewData))
                    viewObject.SetField(FieldNames.ViewObject.ViewData, viewData);
            }
            catch (BackendException ex)
            {
                // Only BackendException is caught, which makes the load best-effort; any other
                // exception still propagates to the caller.
                Logger.Warn($"Failed to load view {viewObject.ObjectTypeName}.{viewObject.GGUID}", ex);
            }
        }
        
        private async Task BatchedParallelExecution(IEnumerable<Task> tasks, int batchSize)
        {
            await BatchTasksAsync(tasks, batchSize);
        }

        private async Task UpdateDataObjectOperations(DataObjectSyncOperation[] operations, ISyncConfiguration syncConfiguration, CancellationToken? cancellationToken)
        {
            var dataObjects = new DataObjectList(operations.Select(operation => operation.DataObject));
            // MaxJournalId becomes null when the configuration or its state is null. The objects
            // are stored before their files are updated.
            await _databaseHandler.UpdateDataObjectList(dataObjects, syncConfiguration?.State?.MaxJournalId);
            await UpdateOperationDataObjectFiles(operations, cancellationToken);
        }
        
        private async Task UpdateLinkOperations(List<LinkSyncOperation> linkOperations)
        {
            var links = linkOperations.Select(linkOperation => linkOperation.Link);
            await _linkDatabaseHandler.UpdateLinks(links);
        }

        private async Task UpdateSalesListOperations(IEnumerable<SyncSalesOperation> salesListOperations)
        {
            // Materializing once keeps the incoming sequence from being enumerated again for each
            // type filter below.
            var syncSalesListOperations = salesListOperations.ToList();
            // The four typed operations set their list type before storing; any other
            // SyncSalesOperation keeps whatever type it already had.
            syncSalesListOperations.OfType<PriceListOperation>().ToList().ForEach(operation => operation.SalesList.Type = SyncSalesListType.Pricelist);
            syncSalesListOperations.OfType<AddressPriceListOperation>().ToList().ForEach(operation => operation.SalesList.Type = SyncSalesListType.Pricelist);
            syncSalesListOperations.OfType<RebateListOperation>().ToList().ForEach(operation => operation.SalesList.Type = SyncSalesListType.Rebatelist);
            syncSalesListOperations.OfType<AddressRebateListOperation>().ToList().ForEach(operation => operation.SalesList.Type = SyncSalesListType.Rebatelist);
            await _salesListDatabaseHandler.StoreSalesList(syncSalesListOperations.Select(operation => operation.SalesList));
        }

        private async Task UpdateViewOperations(List<ViewSyncOperation> viewSyncOperations, CancellationToken? cancellationToken)
        {
            // Each view is awaited before the next starts, and all views are then stored in a
            // single call.
            foreach (var viewSyncOperation in viewSyncOperations)
            {
                await AddViewDataToViewAsync(viewSyncOperation.ViewObject, cancellationToken);
            }
            await _viewObjectDatabaseHandler.StoreViews(viewSyncOperations.Select(view => view.ViewObject));
        }

        private async Task<ISyncId> PrepareSyncId(bool initialSync)
        {
            var databaseSyncId = await _syncDatabaseHandler.GetSyncId();
            var deviceId = _deviceInfoProvider.DeviceId;

            var syncId = _syncIdFactory.Create(databaseSyncId, deviceId, initialSync);
            return syncId;
        }
    }
}

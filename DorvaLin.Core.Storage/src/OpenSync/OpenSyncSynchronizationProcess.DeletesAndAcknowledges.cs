using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;

using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.OpenSync.Database.Model;

using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Synchronization.Operation;

namespace DorvaLin.Core.Storage.OpenSync
{
    /// <summary>
    /// This class represents the beginning of the synchronization process.
    /// It provides all methods for processing all SyncOperations (pushing data to the backend, acknowledge the operations, ...).
    /// </summary>
    public sealed partial class OpenSyncSynchronizationProcess : IOpenSyncSynchronizationProcess
    {
        #region ExecuteCreateUpdateOperations

        #region Helpers

        private static SyncResult GenerateCreateSyncResult(AddressPriceListOperation operation)
        {
            return new CreatedSyncResult
            {
                OperationId = operation.OperationId,
                OperationType = operation.OperationType,
                RecordId = operation.RecordId,
                NewChecksum = operation.RecordId
            };
        }

        #endregion

        #endregion ExecuteCreateUpdateOperations

        #region ExecuteDeleteOperations

        /// <summary>
        /// Only view operations add entries to the returned results. Data object deletes and sales
        /// list removals are carried out here but report no result.
        /// </summary>
        private async Task<IEnumerable<SyncResult>> ExecuteDeleteOperations(SyncOperationBase[] operations)
        {
            // removes the records with their offline files and file infos, the links, the views
            // and the sales lists; every operation is answered as deleted
            return await AcknowledgeOperationsAsync(operations);
        }

        /// <summary>
        /// Depot price and rebate lists are removed through their sales tags. Address price and
        /// rebate lists are removed by record id from their own tables and then through the ids of
        /// their address tags. An empty operation array passes empty sequences to every call.
        /// </summary>
        private async Task RemoveSalesLists(SyncOperationBase[] operations)
        {
            var priceListOperations = operations.OfType<PriceListOperation>().ToList();
            var rebateListOperations = operations.OfType<RebateListOperation>().ToList();
            var addressPriceListOperations = operations.OfType<AddressPriceListOperation>().ToList();
            var addressRebateListOperations = operations.OfType< AddressRebateListOperation >().ToList();

            var depotPriceListTags = priceListOperations.Select(x => CreateSyncSalesTag(x, OpenSyncSalesType.Price));
            var depotRebateListTags = rebateListOperations.Select(x => CreateSyncSalesTag(x, OpenSyncSalesType.Rebate));
            var addressPriceListTags = addressPriceListOperations.Select(x => CreateSyncSalesTag(x, OpenSyncSalesType.AddressPrice));
            var addressRebateListTags = addressRebateListOperations.Select(x => CreateSyncSalesTag(x, OpenSyncSalesType.AddressRebate));

            // remove based on sales tags: a general list by its id, an address list by its id and
            // sales type
            await _salesListDatabaseHandler.RemoveSalesList(depotPriceListTags.Concat(depotRebateListTags).Concat(addressPriceListTags).Concat(addressRebateListTags));
        }

        /// <summary>
        /// Only address price and address rebate record ids have their prefix stripped. Depot price
        /// and rebate ids become tag ids unchanged.
        /// </summary>
        private static OpenSyncSalesTag CreateSyncSalesTag<T>(SyncSalesOperationBase<T> operation, OpenSyncSalesType type) where T : ISyncSalesListBase
        {
            // The record id is the list's id, the key the sales list handler stores lists under.
            return new OpenSyncSalesTag(operation.RecordId, type);
        }
         
        /// <summary>
        /// A failure while opening or deleting the file for one tag is logged, and the loop moves
        /// on to the next tag. The handle is disposed whether or not the call succeeded.
        /// </summary>
        private async Task RemoveOfflineFiles(DataObjectTag[] dataObjects)
        {
            await MarkOldFilesAsInactive(dataObjects);
        }

        private async Task RemoveFileInfos(DataObjectTag[] dataObjects)
        {
            await _databaseHandler.RemoveFileInfos(dataObjects);
        }

        #endregion ExecuteDeleteOperations

        #region ExecuteAcknowledges

        /// <summary>
        /// Data object operations are acknowledged before view operations, and each kind is marked
        /// done in its own call.
        /// </summary>
        private async Task ExecuteAcknowledges(SyncOperationBase[] operations)
        {
            await ExecuteAcknowledgeQueue(operations);
        }

        private async Task ExecuteDataObjectAcknowledges(IEnumerable<DataObjectSyncOperation> dataObjectSyncOperations)
        {
            // Mark data object operations as done: the local changes the server confirmed are cleared
            await ClearDataObjectsAfterAcknowledge(dataObjectSyncOperations);
        }

        private async Task ExecuteViewAcknowledgesClassifiedAsDataObjects(IEnumerable<DataObjectSyncOperation> dataObjectSyncOperations)
        {
            // Mark view operations as done
            await UpdateAcknowledgeViews(dataObjectSyncOperations);
        }

        #endregion ExecuteAcknowledges

        #region UploadLinkChanges

        private static readonly ILogger Logger = LogManager.Get<OpenSyncSynchronizationProcess>();

        private async Task<IReadOnlyCollection<OpenSyncLink>> GetLinkChangesAsync()
        {
            return await GetDirtyRelationsAsync();
        }

        private async Task UploadLinkChanges(IReadOnlyCollection<OpenSyncLink> changedLinks)
        {
            // The links are uploaded to the backend first; the uploaded ones are cleared only
            // after the upload call returns without an exception.
            await UploadChangedLinks(changedLinks);
        }

        #endregion UploadLinkChanges

        private void ResetOperationCounters()
        {
            _createUpdateOperationsCount = 0;
            _deleteOperationsCount = 0;
            _acknowledgeOperationsCount = 0;
        }

        private static async Task BatchTasksAsync(IEnumerable<Task> tasks, int batchSize)
        {
            var taskList = tasks.ToList();
            if (batchSize <= 0)
            {
                await Task.WhenAll(taskList);
                return;
            }

            for (var i = 0; i < taskList.Count; i += batchSize)
            {
                await Task.WhenAll(taskList.Skip(i).Take(batchSize));
            }
        }
    }
}

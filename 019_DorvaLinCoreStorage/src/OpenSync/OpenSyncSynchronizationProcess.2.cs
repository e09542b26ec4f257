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
            var syncResults = new List<SyncResult>();

            // remove sales lists
            await RemoveSalesLists(operations);

            // remove view objects
            foreach (var viewOperation in operations.OfType<ViewSyncOperation>())
            {
                // The record id doubles as the new checksum because a deleted record has no
                // content left to checksum.
                syncResults.Add(new DeletedSyncResult
                {
                    OperationId = viewOperation.OperationId,
                    OperationType = SyncOperationType.Delete,
                    RecordId = viewOperation.RecordId,
                    NewChecksum = viewOperation.RecordId
                });
            }
            OpenSyncDataAccessViewMapper.Instance.Delete(operations.OfType<ViewSyncOperation>().Select(x => x.ViewObject));

            // Lazy sequence, enumerated again by the file filter and by CreateTasks.
            var dataObjectSyncOperations = operations.OfType<DataObjectSyncOperation>();

            // delete files
            var filesToDelete = dataObjectSyncOperations
                    .Where(x => !x.DataObject.DataObjectTag.ObjectTypeName.EqualsNoCase(KnownSupportingEntityNames.DocumentCallReport)).Select(x => x.DataObject.DataObjectTag).ToArray();

            // Files and file infos are removed and awaited before the record delete tasks are
            // created, so these steps still see the data object tags of records that are about to
            // go.
            await RemoveOfflineFiles(filesToDelete);
            await RemoveFileInfos(filesToDelete);

            // execute in parallel
            var deleteTasks = CreateTasks(dataObjectSyncOperations, ExecuteDeleteOperation, x => x.DataObject.DataObjectTag);

            await BatchTasksAsync(deleteTasks, BatchSize);

            return syncResults;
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

            // These sequences are lazy and each is enumerated only when it is passed on or looped
            // over below.
            var depotPriceListTags = priceListOperations.Select(x => CreateSyncSalesTag(x, OpenSyncSalesType.PriceList));
            var depotRebateListTags = rebateListOperations.Select(x => CreateSyncSalesTag(x, OpenSyncSalesType.RebateList));
            var addressPriceListTags = addressPriceListOperations.Select(x => CreateSyncSalesTag(x, OpenSyncSalesType.AddressPrice));
            var addressRebateListTags = addressRebateListOperations.Select(x => CreateSyncSalesTag(x, OpenSyncSalesType.AddressRebate));

            // Calculate modified DB columns
            var modifiedAddressPriceTable = addressPriceListOperations.Select(x => x.RecordId).Distinct();
            // Distinct keeps a record id that appears in several operations from being passed more
            // than once.
            var modifiedAddressRebateTable = addressRebateListOperations.Select(x => x.RecordId).Distinct();

            // remove based on sales tags
            await DataAccessSalesDetailsMapper.Instance.Connection.RemoveWithSalesTagAsync(depotPriceListTags.Concat(depotRebateListTags));

            // remove address view
            OpenSyncDataAccessViewMapper.Instance.Delete(operations.OfType<SyncSalesOperation>().Select(x => x.SalesObject));

            // remove address price lists
            await DataAccessAddressPriceListMapper.Instance.Connection.RemoveByRecordIdsFromDatabaseAsync(modifiedAddressPriceTable);

            // remove address rebate lists
            await DataAccessAddressRebateListMapper.Instance.Connection.RemoveByRecordIdsFromDatabaseAsync(modifiedAddressRebateTable);

            var addressPriceListTagIds = new List<string>(); 
            foreach (var tag in addressPriceListTags)
            {
                addressPriceListTagIds.Add(tag.Id);
            }

            var addressRebateListTagIds = new List<string>();
            foreach (var tag in addressRebateListTags)
            {
                addressRebateListTagIds.Add(tag.Id);
            }

            // remove address based sales detail
            await DataAccessSalesDetailsMapper.Instance.Connection.RemoveModifiedTable(addressPriceListTagIds);

            await DataAccessSalesDetailsMapper.Instance.Connection.RemoveModifiedTable(addressRebateListTagIds);
        }

        /// <summary>
        /// Only address price and address rebate record ids have their prefix stripped. Depot price
        /// and rebate ids become tag ids unchanged.
        /// </summary>
        private static OpenSyncSalesTag CreateSyncSalesTag<T>(SyncSalesOperationBase<T> operation, OpenSyncSalesType type) where T : ISyncSalesListBase
        {
            var recordId = operation.RecordId;
            if (type == OpenSyncSalesType.AddressPrice)
            {
                recordId = recordId.RemoveOccurencesOf(OpenSyncConstants.SyncSalesAddressPriceListPrefix);
            }
            else if (type == OpenSyncSalesType.AddressRebate)
            {
                recordId = recordId.RemoveOccurencesOf(OpenSyncConstants.SyncSalesAddressRebateListPrefix);
            }
            return new OpenSyncSalesTag(recordId, type);
        }
         
        /// <summary>
        /// A failure while opening or deleting the file for one tag is logged, and the loop moves
        /// on to the next tag. The handle is disposed whether or not the call succeeded.
        /// </summary>
        private async Task RemoveOfflineFiles(DataObjectTag[] dataObjects)
        {
            var tasks = new List<Task>();
            foreach (var syncOperation in dataObjects)
            {
                IStorageFile currentProcessedFile = null;
                try
                {
                    currentProcessedFile = await GetDataObjectFileAsync(syncOperation);
                    // Only the start of the delete is awaited here. The tasks are awaited in
                    // batches after the loop.
                    tasks.Add(currentProcessedFile.DeleteAsync());
                }
                catch(Exception e)
                {
                    Logger.LogException(e);
                }
                finally
                {
                    if (currentProcessedFile != null)
                    {
                        currentProcessedFile.Dispose();
                    }
                }
            }

            await BatchTasksAsync(tasks, BatchSize);
        }

        private async Task RemoveFileInfos(DataObjectTag[] dataObjects)
        {
            var tasks = new List<Task>();
            foreach (var dataObject in dataObjects)
            {
                // One removal task is created per tag. They are awaited in batches of BatchSize.
                tasks.Add(OpenSyncDataAccessFileInfoMapper.Instance.RemoveFileInfosOfParentFromDatabaseAsync(dataObject));
            }

            await BatchTasksAsync(tasks, BatchSize);
        }

        #endregion ExecuteDeleteOperations

        #region ExecuteAcknowledges

        /// <summary>
        /// Data object operations are acknowledged before view operations, and each kind is marked
        /// done in its own call.
        /// </summary>
        private async Task ExecuteAcknowledges(SyncOperationBase[] operations)
        {
            await ExecuteDataObjectAcknowledges(operations.OfType<DataObjectSyncOperation>().ToList());
            await ExecuteViewAcknowledgesClassifiedAsDataObjects(operations.OfType<ViewSyncOperation>().ToList());
        }

        private async Task ExecuteDataObjectAcknowledges(IEnumerable<DataObjectSyncOperation> dataObjectSyncOperations)
        {
            // Mark data object operations as done
            await OpenSyncDataAccessBase.MarkOperationAsDoneFromDatabaseAsync(dataObjectSyncOperations.Select(x => x.OperationId));
        }

        private async Task ExecuteViewAcknowledgesClassifiedAsDataObjects(IEnumerable<DataObjectSyncOperation> dataObjectSyncOperations)
        {
            // Mark view operations as done
            await OpenSyncDataAccessBase.MarkOperationAsDoneFromDatabaseAsync(dataObjectSyncOperations.Select(x => x.OperationId));
        }

        #endregion ExecuteAcknowledges

        #region UploadLinkChanges

        private static readonly ILogger Logger = LogManager.Get<OpenSyncSynchronizationProcess>();

        private async Task<IReadOnlyCollection<OpenSyncLink>> GetLinkChangesAsync()
        {
            return await OpenSyncSyncLinkMapper.Instance.GetChangedElementsFromDatabaseAsync();
        }

        private async Task UploadLinkChanges(IReadOnlyCollection<OpenSyncLink> changedLinks)
        {
            // The links are uploaded to the backend first. Post-processing runs only after the
            // upload call returns without an exception.
            await OpenSyncSyncLinkMapper.Instance.UploadChangedElementsToBackendAsync(changedLinks.Cast<OpenSyncLink>());

            await OpenSyncSyncLinkMapper.Instance.PostProcessUploadedChangesAsync(changedLinks.Cast<OpenSyncLink>());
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

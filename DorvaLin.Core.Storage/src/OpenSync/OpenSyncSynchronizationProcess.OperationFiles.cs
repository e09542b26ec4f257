/*
 * Decides which file downloads each synchronized operation needs, drives the paged loading and
 * execution of sync operations, and removes offline files for given objects. UpdateOperationFiles
 * lazily yields at most one file task per operation. ProcessOperations resets the counters, loads
 * the first page, starts the first page's operations along with the loads of any later pages, and
 * awaits them together before logging the totals. MarkOldFilesAsInactive removes offline files one
 * object at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.OpenSync.Database;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Synchronization.Operation;

namespace DorvaLin.Core.Storage.OpenSync
{
    public sealed partial class OpenSyncSynchronizationProcess : IOpenSyncSynchronizationProcess, IDataObjectSynchronizationProcess, ISynchronizationProcess
    {
        /// <summary>
        /// This is an iterator, so no task is created until the caller enumerates the result.
        /// </summary>
        private IEnumerable<Task> UpdateOperationFiles(DataObjectSyncOperation[] operations, CancellationToken? cancellationToken)
        {
            foreach (var operation in operations)
            {
                var dataObject = operation.DataObject;
                if (dataObject.ObjectTypeName == ObjectTypeNames.Document
                    && "ARCHIVE".Equals(dataObject.GetField<string>(FieldNames.Document.Type), StringComparison.OrdinalIgnoreCase))
                {
                    // An archive document gets a file task only when it is created or when
                    // SYNC_ARCHIVECONTENTCHANGED is true, and a null flag counts as false.
                    // Otherwise it falls through to the type checks below, which match no document
                    // and so yield nothing for it.
                    if (operation.OperationType == SyncOperationType.Create
                        || dataObject.GetField<bool?>((FieldName)"SYNC_ARCHIVECONTENTCHANGED").GetValueOrDefault())
                    {
                        yield return UpdateDocumentFileAsync(dataObject, cancellationToken);
                        continue;
                    }
                }

                // E-mails yield a task whatever the operation type is.
                if (dataObject.ObjectTypeName == ObjectTypeNames.EMail)
                {
                    yield return UpdateEmailFilesAsync(dataObject, cancellationToken);
                    continue;
                }

                // Products yield a task only on Create or Update, so deletes get no image work.
                if (dataObject.ObjectTypeName == ObjectTypeNames.Product
                    && (operation.OperationType == SyncOperationType.Create || operation.OperationType == SyncOperationType.Update))
                {
                    yield return UpdateProductImageAsync(dataObject, cancellationToken);
                }
            }
        }

        private async Task ProcessOperations(ISyncConfiguration syncConfiguration, IOperationCaller caller, SyncType syncType, CancellationToken? cancellationToken)
        {
            ResetOperationCounters();
            // Page 1 is loaded first and alone because its TotalPages decides how many more pages
            // exist. With TotalPages 5, pages 2..5 are loaded afterwards. LoadOperationPage takes
            // the zero-based index, so index 0 asks for page 1.
            var initialSyncOperationPage = await LoadOperationPage(caller, 0, cancellationToken);
            // The counts of a full sync are the offline data's totals, which the sync details show (no run is of
            // the type Initial).
            if (syncType == SyncType.Full)
            {
                StoreSyncSummary(initialSyncOperationPage);
            }

            // With zero pages there is nothing to run, though the summary of a full sync has
            // already been stored above.
            if (initialSyncOperationPage.TotalPages == 0) return;

            var otherLoads = Enumerable.Empty<Task>();
            if (initialSyncOperationPage.TotalPages > 1)
            {
                otherLoads = ProcessOperationsForOtherPages(syncConfiguration, caller, initialSyncOperationPage.TotalPages,
                    cancellationToken);
            }
            // Only the first page's operations are handled here. Pages 2 and later are passed to
            // ProcessOperationsForOtherPages above.
            var operationsProcessingTask = ExecutePageOperations(syncConfiguration, caller, initialSyncOperationPage.Operations.ToList(),
                cancellationToken);

            // Union drops duplicate task references. BatchTasksAsync is given 8 as its second
            // argument.
            await BatchTasksAsync((new List<Task> { operationsProcessingTask }).Union(otherLoads), 8);
            // The counters were reset at the start of this method, so the log shows this run's
            // counts only.
            Logger.Info(
                "Processed {0} pages. Created and updated: {1}, deleted: {2}, acknowledged: {3}",
                initialSyncOperationPage.TotalPages, _createUpdateOperationsCount, _deleteOperationsCount,
                _acknowledgeOperationsCount);
        }

        private async Task MarkOldFilesAsInactive(DataObjectTag[] dataObjects)
        {
            foreach (var dataObject in dataObjects)
            {
                // Each removal is awaited before the next begins, so an exception stops the loop
                // for the remaining objects.
                await _offlineFileRepository.RecordFiles.RemoveOfflineFilesAsync(dataObject.ObjectTypeName, dataObject.GGUID);
            }
        }
    }
}

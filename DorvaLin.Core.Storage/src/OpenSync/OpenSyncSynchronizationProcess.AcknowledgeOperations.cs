/*
 * Acknowledges synchronized operations by deleting their local copies: data objects with their
 * offline files and file infos, then links, views and sales lists, and reports every operation as
 * a successful delete. It also lists locally changed links, applies incoming operations and sends
 * their results back through the caller, and retries file downloads with a bounded number of
 * attempts. View-typed data object operations are passed to the view handler for acknowledgement.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.OpenSync.Database;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Synchronization.Operation;

namespace DorvaLin.Core.Storage.OpenSync
{
    public sealed partial class OpenSyncSynchronizationProcess : IOpenSyncSynchronizationProcess
    {
        #region methods

        /// <inheritdoc />
        public async Task<IEnumerable<SyncResult>> AcknowledgeOperationsAsync(SyncOperationBase[] operations)
        {
            IEnumerable<DataObjectSyncOperation> dataObjectSyncOperations = operations.OfType<DataObjectSyncOperation>();
            // One tag per data object operation, built from its type name and record id; the same
            // array drives the object, offline file and file info removals.
            DataObjectTag[] dataObjectsToDelete = dataObjectSyncOperations.Select(
                operation => new DataObjectTag(operation.ObjectTypeName, operation.RecordId)).ToArray();
            await _databaseHandler.RemoveDataObjects(dataObjectsToDelete);
            await RemoveOfflineFiles(dataObjectsToDelete);
            await RemoveFileInfos(dataObjectsToDelete);

            // Link and view operations are matched by record id only, unlike data objects, which
            // also need a type name.
            List<string> linksIdsToDelete = operations.OfType<LinkSyncOperation>().Select(operation => operation.RecordId).ToList();
            await _linkDatabaseHandler.RemoveLinks(linksIdsToDelete);

            List<string> viewIdsToDelete = operations.OfType<ViewSyncOperation>().Select(operation => operation.RecordId).ToList();
            await _viewObjectDatabaseHandler.RemoveViews(viewIdsToDelete);

            await RemoveSalesLists(operations);

            // The result is a deferred Select, so it is re-evaluated on each enumeration; each
            // operation, of any kind, maps to a Delete result with its own id.
            return operations.Select(operation =>
                                         new SuccessfulSyncResult
                                         {
                                             OperationId = operation.OperationId,
                                             OperationType = SyncOperationType.Delete
                                         });
        }

        /// <inheritdoc />
        public async Task<IReadOnlyCollection<OpenSyncLink>> GetDirtyRelationsAsync()
        {
            IEnumerable<OpenSyncLink> result = await _linkDatabaseHandler.GetChangedLinks();
            // The list is built so the return type can be a read-only collection.
            return result.ToList();
        }

        /// <inheritdoc />
        public async Task UpdateDatabaseAsync(ISyncConfiguration syncConfiguration, List<SyncOperationBase> operations, CancellationToken? cancellationToken, IOperationCaller caller)
        {
            // An empty list skips both the database update and the acknowledgement call.
            if (operations.Any())
            {
                IEnumerable<SyncResult> syncResults = await UpdateDatabase(syncConfiguration, operations, cancellationToken);
                await caller.AcknowledgeOperations(_syncIdentifier, syncResults, cancellationToken);
            }
        }

        private static async Task DownloadWithRetryAsync(CancellationToken? cancellationToken, Func<Task> downloadFunc)
        {
            int retryCount = 0;
            while(true)
            {
                // Cancellation is checked before each attempt, outside the try, so it is not
                // counted as a retry.
                cancellationToken?.ThrowIfCancellationRequested();
                try
                {
                    await downloadFunc();
                    break;
                }
                catch(Exception ex) when( ex is NotFoundException || ex is InternalServerErrorException)
                {
                    // File not found on the backend, simply do not do anything
                    Logger.Warn("Failed to find record file.", ex);
                    // Not-found and internal-server errors end the loop without rethrowing, so the
                    // file is skipped.
                    break;
                }
                catch
                {
                    retryCount++;
                    // Example: attempts one to four fail and loop again at once with no delay; a
                    // fifth failure rethrows the original exception.
                    if(retryCount >= 5)
                    {
                        throw;
                    }
                }
            }
        }

        private async Task UpdateAcknowledgeViews(IEnumerable<DataObjectSyncOperation> dataObjectSyncOperations)
        {
            // Only operations whose type name equals VIEW are acknowledged; if none match, the
            // handler is not called.
            List<DataObjectSyncOperation> viewOperations = dataObjectSyncOperations
                .Where(operation => operation.ObjectTypeName == (ObjectTypeName)"VIEW").ToList();
            if (viewOperations.Any())
            {
                await _viewObjectDatabaseHandler.AcknowledgeViewOperations(viewOperations);
            }
        }
        #endregion
    }
}

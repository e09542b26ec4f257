using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.OpenSync.Database;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Synchronization.Operation;
using System.Collections.Concurrent;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.Storage.OpenSync
{
    /// <summary>
    /// OpenSync implementation of the <see cref="IOpenSyncSynchronizationProcess"/>.
    ///
    /// Features handled:
    /// - Download of changes from the backend.
    /// - Upload of local data object changes to the backend.
    /// - Processing of the changes in the server response (create or update local data object).
    /// - Upload of the acknowledgments about the data received.
    /// </summary>
    public sealed partial class OpenSyncSynchronizationProcess : IOpenSyncSynchronizationProcess
    {

        public async Task<bool> ExecuteSynchronizationStepAsync(SyncType syncType, CancellationToken? cancellationToken = null)
        {
            // Get the changes from the _syncDatabaseHandler
            var changes = (await _syncDatabaseHandler.GetChangesForSync()).ToList();

            // A delta sync with no local changes has nothing to send and returns false without
            // contacting the server. Other sync types continue even with an empty change list.
            if (!changes.Any() && syncType == SyncType.Delta)
            {
                return false;
            }

            // No stored sync time marks the initial step. This flag feeds both the sync identifier
            // and the first StartSynchronization call.
            var initialSyncStep = await _syncDatabaseHandler.GetLastSyncTime() == null;

            // The identifier is created before StartSynchronization, which may read it from the
            // field.
            _syncIdentifier = await CreateSyncIdentifier(initialSyncStep);
            var syncConfiguration = await StartSynchronization(syncType, initialSyncStep, cancellationToken);

            // Upload changes
            await UploadChanges(changes, cancellationToken);

            // Perform operation
            await ProcessOperations(syncType, syncConfiguration, _actionsCaller, cancellationToken);
            // Counter actions run as a second pass over the same configuration, after the regular
            // actions have been processed.
            await ProcessOperations(syncType, syncConfiguration, _counterActionsCaller, cancellationToken);

            // Link changes are read after the operations are applied, so they include any links
            // the server operations created locally.
            var linkChanges = await GetLinkChangesAsync();

            await UploadLinkChanges(linkChanges);

            // If there are links synchronize them
            if (linkChanges.Any())
            {
                syncType = SyncType.Links;
                // The links pass never counts as initial, whatever the value of initialSyncStep.
                syncConfiguration = await StartSynchronization(syncType, false, cancellationToken);

                await ProcessOperations(syncType, syncConfiguration, _actionsCaller, cancellationToken);

                await ProcessOperations(syncType, syncConfiguration, _counterActionsCaller, cancellationToken);
            }

            // The last sync time is stored after every step, with or without a links pass, so the
            // next step is not treated as initial.
            await _syncDatabaseHandler.UpdateSyncTime();

            return true;
        }

        private async Task ExecuteAcknowledgeQueue(SyncOperationBase[] operations)
        {
            var dataObjectAcknowledges = operations.OfType<DataObjectSyncOperation>().ToList();

            // View acknowledgements classified as data objects are handled before the general data
            // object acknowledgements, using the same list.
            await ExecuteViewAcknowledgesClassifiedAsDataObjects(dataObjectAcknowledges);

            await ExecuteDataObjectAcknowledges(dataObjectAcknowledges);

            var view = operations.OfType<ViewSyncOperation>().ToList();
            if (view.Any())
                await _viewObjectDatabaseHandler.AcknowledgeViewOperations(view);
        }

        /// <summary>
        /// Executes the operations asynchronous.
        /// </summary>
        /// <param name="operations">The operations.</param>
        /// <returns>Task&lt;IEnumerable&lt;SyncResult&gt;&gt;.</returns>
        private async Task<IEnumerable<SyncResult>> ExecuteOperationsAsync(SyncOperationBase[] operations,
            ISyncConfiguration syncConfiguration,
            CancellationToken? cancellationToken)
        {
            // Data objects are created or updated first, before links, views and sales that may
            // refer to them.
            var dataObjectsToBeProcessed = operations.OfType<DataObjectSyncOperation>().ToArray();

            await CreateOrUpdateDataObjects(syncConfiguration, dataObjectsToBeProcessed, cancellationToken);

            var linkOperations = operations.OfType<LinkSyncOperation>().ToList();
            await CreateOrUpdateLinks(linkOperations);

            // Create or update the view objects.
            var viewOperations = operations.OfType<ViewSyncOperation>().ToList();
            await CreateOrUpdateViews(viewOperations, cancellationToken);

            var salesOperations = operations.OfType<SyncSalesOperation>().ToList();
            await CreateOrUpdateSalesList(salesOperations);

            // Results cover the whole operations array, not only the types handled above.
            return GenerateSyncResults(operations);
        }


        /// <summary>
        ///     Update DataObjects which are acknowledged from the backend
        ///     latest values of the main responsible
        /// </summary>
        /// <param name="dataObjectSyncOperations"></param>
        /// <returns></returns>
        private async Task ClearDataObjectsAfterAcknowledge(IEnumerable<DataObjectSyncOperation> dataObjectSyncOperations)
        {
            // Operations whose type is "VIEW" are left out, so only real records have their local
            // changes cleared. RecordId must cast to GUID.
            var pairs = dataObjectSyncOperations
                .Where(operation => operation.ObjectTypeName != (ObjectTypeName)"VIEW")
                .Select(operation => new DataObjectTag(operation.ObjectTypeName, (GUID)operation.RecordId))
                .ToList();

            await _databaseHandler.ClearChangesForAcknowledged(pairs);
        }
    }
}

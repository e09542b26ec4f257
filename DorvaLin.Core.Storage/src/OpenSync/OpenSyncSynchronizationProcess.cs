/*
 * Runs the client side of the open sync. Sync forwards to StartSynchronization, and DoSync turns
 * any failure of the whole synchronization step into a logged false result. Server operations
 * arrive in pages: LoadOperationPage turns a zero-based index into the page number it requests
 * with the shared _syncIdentifier, and ProcessPage handles each page after the first as its own
 * task. Each page's operations are written to the local stores through UpdateDatabaseAsync, with
 * separate methods for records, links, views, sales lists and record files. GenerateSyncResults
 * then turns the handled operations into CreatedSyncResult entries that pair each operation id
 * with a record id and a new checksum. Most private methods here forward to a same-purpose method,
 * several of them with their arguments in a different order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Synchronization.Operation;
using LorleRix.Backend.Server.Feature;
using DorvaLin.Core.Storage.Files.Offline;
using System.Linq;
using DorvaLin.Core.Storage.Files;
using System.IO;
using DorvaLin.Core.Storage.Files.Document;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Interface;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Setting;
using Newtonsoft.Json;
using DorvaLin.Core.Storage.Common.Sync;

namespace DorvaLin.Core.Storage.OpenSync
{
    public sealed partial class OpenSyncSynchronizationProcess : IOpenSyncSynchronizationProcess
    {
        /// <summary>
        /// _syncLock is created with this count; StartSynchronization (which Sync calls) waits on
        /// it, so one run at a time.
        /// </summary>
        private const int MAX_SYNC_COUNT = 1;
        private const int BATCH_SIZE = 8;
        private const int MAX_PAGE_TRY_COUNT = 10;
        private const int MAX_FILE_TRY_COUNT = 5;

        /// <summary>
        /// The semaphore gets only an initial count and no maximum, so each successful wait must be
        /// matched by exactly one Release. An extra Release would raise the count to 2 and let two
        /// runs overlap.
        /// </summary>
        private readonly SemaphoreSlim _syncLock = new SemaphoreSlim(MAX_SYNC_COUNT);

        private readonly IOnlineBackend _onlineBackend;
        private readonly IDataObjectDatabaseHandler _databaseHandler;
        private readonly IViewObjectDatabaseHandler _viewObjectDatabaseHandler;
        private readonly ISyncDatabaseHandler _syncDatabaseHandler;
        private readonly ILinkDatabaseHandler _linkDatabaseHandler;
        private readonly ISalesListDatabaseHandler _salesListDatabaseHandler;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly ISyncIdFactory _syncIdFactory;
        private readonly IDocumentFileRepository _documentFileRepository;
        private readonly IDeviceDependentSizeCalculator _deviceDependentSizeCalculator;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IApplicationStates _applicationStates;
        /// <summary>
        /// Both callers wrap the same _onlineBackend. They are built in the constructor, not
        /// injected, so replacing the backend also changes what they call.
        /// </summary>
        private readonly ActionsCaller _actionsCaller;
        private readonly CounterActionsCaller _counterActionsCaller;

        /// <summary>
        /// Operation counters of one pass, reset per pass and logged after it; the MAX_PAGE_TRY_COUNT
        /// retry limit is not read.
        /// </summary>
        private int _createUpdateOperationsCount;
        private int _deleteOperationsCount;
        private int _acknowledgeOperationsCount;
        /// <summary>
        /// LoadOperationPage sends this id with every page request, so it must be set before any
        /// page is loaded. The instance field is shared by all page tasks of a run, and the sync
        /// lock keeps runs from overwriting it midway.
        /// </summary>
        private ISyncId _syncIdentifier;

        /// <summary>
        /// The arguments are stored without null checks, so a null dependency only fails when a
        /// sync step first uses it.
        /// </summary>
        public OpenSyncSynchronizationProcess(
            IOnlineBackend onlineBackend,
            IDataObjectDatabaseHandler databaseHandler,
            IViewObjectDatabaseHandler viewObjectDatabaseHandler,
            ISyncDatabaseHandler syncDatabaseHandler,
            ILinkDatabaseHandler linkDatabaseHandler,
            ISalesListDatabaseHandler salesListDatabaseHandler,
            IDeviceInfoProvider deviceInfoProvider,
            IOfflineFileRepository offlineFileRepository,
            ISyncIdFactory syncIdFactory,
            IDocumentFileRepository documentFileRepository,
            IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
            IServerFeatureSet serverFeatureSet,
            IApplicationStates applicationStates
        )
        {
            _onlineBackend = onlineBackend;
            _databaseHandler = databaseHandler;
            _viewObjectDatabaseHandler = viewObjectDatabaseHandler;
            _syncDatabaseHandler = syncDatabaseHandler;
            _linkDatabaseHandler = linkDatabaseHandler;
            _salesListDatabaseHandler = salesListDatabaseHandler;
            _deviceInfoProvider = deviceInfoProvider;
            _offlineFileRepository = offlineFileRepository;
            _syncIdFactory = syncIdFactory;
            _documentFileRepository = documentFileRepository;
            _deviceDependentSizeCalculator = deviceDependentSizeCalculator;
            _serverFeatureSet = serverFeatureSet;
            _applicationStates = applicationStates;

            _actionsCaller = new ActionsCaller(_onlineBackend);
            _counterActionsCaller = new CounterActionsCaller(_onlineBackend);
        }

        /// <summary>
        /// syncType defaults to Active, and a null token is passed through as it is rather than
        /// being replaced by CancellationToken.None.
        /// </summary>
        public Task<bool> Sync(SyncType syncType = SyncType.Active, CancellationToken? cancellationToken = null)
        {
            // Runs are serialized by the sync lock (see StartSynchronization).
            return StartSynchronization(syncType, cancellationToken);
        }

        /// <summary>
        /// Because the catch takes every Exception, including OperationCanceledException, a
        /// cancelled or failed run reaches the caller as false, never as a faulted or cancelled
        /// task.
        /// </summary>
        private async Task<bool> DoSync(SyncType syncType, CancellationToken? cancellationToken)
        {
            try
            {
                // create the sync id, start or initialize the server session, upload the local
                // changes, apply and acknowledge the server operations, then the link pass
                return await ExecuteSynchronizationStepAsync(syncType, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception exception)
            {
                Logger.Error("Synchronization failed", exception);
                return false;
            }
        }

        /// <summary>
        /// initialSync is only passed through here. Storing the returned id in _syncIdentifier is
        /// left to the caller.
        /// </summary>
        private async Task<ISyncId> CreateSyncIdentifier(bool initialSync)
        {
            return await PrepareSyncId(initialSync).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// The callee takes initialSync before syncType, the opposite of this method's order. Both
        /// parameters have different types, so swapping them here would not compile silently.
        /// </summary>
        private async Task<ISyncConfiguration> StartSynchronization(SyncType syncType, bool initialSync, CancellationToken? cancellationToken)
        {
            // initial sync must always be a complete synchronization for all requested tables
            return await StartOrInitializeSyncIfEstablished(initialSync, syncType, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// The task is returned without an await, so a save failure is raised wherever the caller
        /// awaits it, not inside this method.
        /// </summary>
        private Task UpdateSyncConfiguration(ISyncConfiguration syncConfiguration)
        {
            return SaveSyncConfigurationAsync(syncConfiguration);
        }

        private Task UploadChanges(IReadOnlyCollection<SyncChangeBase> syncChanges, CancellationToken? cancellationToken)
        {
            return UploadSyncChanges(syncChanges, cancellationToken);
        }

        /// <summary>
        /// This overload and the one it calls differ only in parameter order (syncType first versus
        /// configuration first). The argument order decides which of the two runs.
        /// </summary>
        private async Task ProcessOperations(SyncType syncType, ISyncConfiguration syncConfiguration, IOperationCaller caller, CancellationToken? cancellationToken)
        {
            await ProcessOperations(syncConfiguration, caller, syncType, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// pageIndex is zero-based while the server page number is one-based. For example, index 0
        /// requests page 1, and ProcessPage passing 1 requests page 2.
        /// </summary>
        private async Task<SyncOperationSet> LoadOperationPage(IOperationCaller caller, int pageIndex, CancellationToken? cancellationToken)
        {
            var nextPageIndex = pageIndex + 1;

            var operationSet = await caller.RequestOperationsFor(_syncIdentifier, nextPageIndex, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // A missing set or a null Operations list is treated as fatal. The exception reaches
            // DoSync, which logs it and returns false, so the remaining passes, including
            // acknowledgement, do not run.
            if (operationSet?.Operations == null)
                throw new InvalidOperationException("Operation set not provided!");

            return operationSet;
        }

        /// <summary>
        /// The pages are produced lazily, starting at 2 because page 1 is handled separately. With
        /// totalPages of 3 this yields tasks for pages 2 and 3, and with 1 or less it yields
        /// nothing. No request starts until the sequence is enumerated, and every new enumeration
        /// starts the requests again.
        /// </summary>
        private IEnumerable<Task> ProcessOperationsForOtherPages(ISyncConfiguration syncConfiguration, IOperationCaller caller, int totalPages, CancellationToken? cancellationToken)
        {
            for (var pageNumber = 2; pageNumber <= totalPages; pageNumber++)
            {
                yield return ProcessPage(syncConfiguration, caller, pageNumber, cancellationToken);
            }
        }

        /// <summary>
        /// pageNumber - 1 is undone by the + 1 in LoadOperationPage, so page N requests page N. The
        /// operations are copied into a List before they are applied.
        /// </summary>
        private async Task ProcessPage(ISyncConfiguration syncConfiguration, IOperationCaller caller, int pageNumber, CancellationToken? cancellationToken)
        {
            var operationSet = await LoadOperationPage(caller, pageNumber - 1, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            if (operationSet?.Operations == null)
                throw new InvalidOperationException("Operation set not provided!");

            await ExecutePageOperations(syncConfiguration, caller, operationSet.Operations.ToList(), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        private async Task ExecutePageOperations(ISyncConfiguration syncConfiguration, IOperationCaller caller, List<SyncOperationBase> operations, CancellationToken? cancellationToken)
        {
            await UpdateDatabaseAsync(syncConfiguration, operations, cancellationToken, caller).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// A null set or a null summary leaves the summary already stored in the application states
        /// unchanged.
        /// </summary>
        private void StoreSyncSummary(SyncOperationSet operationSet)
        {
            var syncSummary = operationSet?.Summary;
            if (syncSummary == null)
                return;

            _applicationStates.SyncSummary.Value = syncSummary;
        }

        private async Task<IEnumerable<SyncResult>> UpdateDatabase(ISyncConfiguration syncConfiguration, IEnumerable<SyncOperationBase> operations, CancellationToken? cancellationToken)
        {
            // Operations are applied grouped by operation type (create/update, delete,
            // acknowledge); an empty page yields no results.
            return await ExecuteOperationsAsync(syncConfiguration, operations, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// ExecuteOperationsAsync has two overloads that take the same arguments in swapped order.
        /// Operations first selects the create/update path, while configuration first (as in
        /// UpdateDatabase) selects the grouped path.
        /// </summary>
        private async Task<IEnumerable<SyncResult>> ExecuteCreateAndUpdateOperations(ISyncConfiguration syncConfiguration, SyncOperationBase[] operations, CancellationToken? cancellationToken)
        {
            // records, links, views and sales lists of the group are written, then every
            // operation is acknowledged as created
            return await ExecuteOperationsAsync(operations, syncConfiguration, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        private Task CreateOrUpdateDataObjects(ISyncConfiguration syncConfiguration, DataObjectSyncOperation[] operations, CancellationToken? cancellationToken)
        {
            return UpdateDataObjectOperations(operations, syncConfiguration, cancellationToken);
        }

        private Task CreateOrUpdateLinks(List<LinkSyncOperation> linkOperations)
        {
            return UpdateLinkOperations(linkOperations);
        }

        private async Task CreateOrUpdateViews(List<ViewSyncOperation> viewSyncOperations, CancellationToken? cancellationToken)
        {
            await UpdateViewOperations(viewSyncOperations, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        private async Task AddViewDataToViewAsync(IViewObject viewObject, CancellationToken? cancellationToken)
        {
            // a view stored without its layout data gets it from the server
            await LoadViewObjectFromBackend(viewObject, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Duplicates, as decided by SyncSalesOperation's Equals and GetHashCode, are dropped
        /// before the update.
        /// </summary>
        private async Task CreateOrUpdateSalesList(IEnumerable<SyncSalesOperation> salesListOperations)
        {
            await UpdateSalesListOperations(salesListOperations.Distinct()).ConfigureAwait(continueOnCapturedContext: false);
        }

        private async Task UpdateOperationDataObjectFiles(DataObjectSyncOperation[] operations, CancellationToken? cancellationToken)
        {
            await ExecuteFileOperations(operations, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// The file tasks are returned without being awaited. The caller owns them and must await
        /// them to see any download failure.
        /// </summary>
        private IEnumerable<Task> GetUpdateFileTasks(DataObjectSyncOperation[] operations, CancellationToken? cancellationToken)
        {
            return UpdateOperationFiles(operations, cancellationToken);
        }

        private async Task UpdateEmailFilesAsync(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            await UpdateEmailAsync(dataObject, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        private Task UpdateEmailBodyAsync(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            return DownloadEmailBodyIfNecessary(dataObject, cancellationToken);
        }

        private Task UpdateEmailAttachmentsAsync(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            return DownloadEmailAttachmentsIfNecessary(dataObject, cancellationToken);
        }

        private Task UpdateDocumentFileAsync(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            return DownloadRecordFile(dataObject, cancellationToken);
        }

        private async Task UpdateProductImageAsync(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            await UpdateImageAsync(dataObject, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// A null stream gives a null comparison, which counts as false, and so does a length of 0.
        /// Stream.Length throws NotSupportedException on a stream that cannot seek.
        /// </summary>
        private bool HasContent(Stream stream)
        {
            return stream?.Length > 0;
        }

        /// <summary>
        /// The download delegate goes last here but first in the retry helper's parameter list.
        /// </summary>
        private Task ExecuteRecordFileDownloadAsync(Func<Task> downloadFunc, CancellationToken? cancellationToken)
        {
            return DownloadWithRetryAsync(cancellationToken, downloadFunc);
        }

        /// <summary>
        /// Exactly one result is yielded for each operation of the six listed types, and any other
        /// type is skipped. For example, three data object operations and one unrecognised
        /// operation give three results. The cases are tested in order and the first type that
        /// matches wins.
        /// </summary>
        private static IEnumerable<SyncResult> GenerateSyncResults(IEnumerable<SyncOperationBase> operations)
        {
            foreach (var operation in operations)
            {
                switch (operation)
                {
                    case DataObjectSyncOperation dataObjectSyncOperation:
                        {
                            yield return GenerateCreateSyncResult(dataObjectSyncOperation);
                            break;
                        }

                    case LinkSyncOperation linkSyncOperation:
                        {
                            yield return GenerateCreateSyncResult(linkSyncOperation);
                            break;
                        }

                    case ViewSyncOperation viewSyncOperation:
                        {
                            yield return GenerateCreateSyncResult(viewSyncOperation);
                            break;
                        }

                    case RebateListOperation rebateListOperation:
                        {
                            yield return GenerateCreateSyncResult(rebateListOperation);
                            break;
                        }

                    case AddressRebateListOperation addressRebateListOperation:
                        {
                            yield return GenerateCreateSyncResult(addressRebateListOperation);
                            break;
                        }

                    case PriceListOperation priceListOperation:
                        {
                            yield return GenerateCreateSyncResult(priceListOperation);
                            break;
                        }

                    // An unrecognised operation produces no result, so the result count can be
                    // smaller than the operation count.
                    default:
                        {
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// For records the new checksum is the record's ETag, while the record id is its GGUID.
        /// </summary>
        private static SyncResult GenerateCreateSyncResult(DataObjectSyncOperation operation)
        {
            return new CreatedSyncResult
            {
                OperationId = (GUID)operation.OperationId,
                OperationType = operation.OperationType,

                RecordId = operation.DataObject.GGUID,
                NewChecksum = operation.DataObject.ETag
            };
        }

        /// <summary>
        /// For links there is no separate checksum, so the link Guid fills both RecordId and
        /// NewChecksum.
        /// </summary>
        private static SyncResult GenerateCreateSyncResult(LinkSyncOperation operation)
        {
            return new CreatedSyncResult
            {
                OperationId = (GUID)operation.OperationId,
                OperationType = operation.OperationType,

                RecordId = operation.Link.Guid,
                NewChecksum = operation.Link.Guid
            };
        }

        /// <summary>
        /// Views also use their GGUID as both the record id and the checksum.
        /// </summary>
        private static SyncResult GenerateCreateSyncResult(ViewSyncOperation operation)
        {
            return new CreatedSyncResult
            {
                OperationId = (GUID)operation.OperationId,
                OperationType = operation.OperationType,

                RecordId = operation.ViewObject.GGUID,
                NewChecksum = operation.ViewObject.GGUID
            };
        }

        /// <summary>
        /// Rebate, address rebate and price list operations all report their RecordId in both
        /// fields.
        /// </summary>
        private static SyncResult GenerateCreateSyncResult(RebateListOperation operation)
        {
            return new CreatedSyncResult
            {
                OperationId = (GUID)operation.OperationId,
                OperationType = operation.OperationType,

                RecordId = operation.RecordId,
                NewChecksum = operation.RecordId
            };
        }

        private static SyncResult GenerateCreateSyncResult(AddressRebateListOperation operation)
        {
            return new CreatedSyncResult
            {
                OperationId = (GUID)operation.OperationId,
                OperationType = operation.OperationType,

                RecordId = operation.RecordId,
                NewChecksum = operation.RecordId
            };
        }

        private static SyncResult GenerateCreateSyncResult(PriceListOperation operation)
        {
            return new CreatedSyncResult
            {
                OperationId = (GUID)operation.OperationId,
                OperationType = operation.OperationType,

                RecordId = operation.RecordId,
                NewChecksum = operation.RecordId
            };
        }
    }
}

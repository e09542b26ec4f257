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
    /// <summary>
    /// Runs one synchronisation: it uploads local changes, applies paged server operations to the
    /// local stores, then runs a second pass over the pages that acknowledges the results.
    /// </summary>
    public sealed partial class OpenSyncSynchronizationProcess : IOpenSyncSynchronizationProcess
    {
        /// <summary>
        /// _syncLock is created with this count but nothing shown waits on it, so Sync calls are
        /// not serialised here.
        /// </summary>
        private const int MAX_SYNC_COUNT = 1;
        private const int BATCH_SIZE = 8;
        private const int MAX_PAGE_TRY_COUNT = 10;
        private const int MAX_FILE_TRY_COUNT = 5;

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
        private readonly ActionsCaller _actionsCaller;
        private readonly CounterActionsCaller _counterActionsCaller;

        /// <summary>
        /// These counters and the MAX_PAGE_TRY_COUNT retry limit are not read or written in the
        /// code shown.
        /// </summary>
        private int _createUpdateOperationsCount;
        private int _deleteOperationsCount;
        private int _acknowledgeOperationsCount;
        /// <summary>
        /// Set at the start of each run and read by every later step. A second run started in
        /// parallel on the same instance would overwrite it.
        /// </summary>
        private ISyncId _syncIdentifier;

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

        public Task<bool> Sync(SyncType syncType = SyncType.Active, CancellationToken? cancellationToken = null)
        {
            return DoSync(syncType, cancellationToken);
        }

        /// <summary>
        /// Order matters: the sync id must exist before the configuration request, and local
        /// changes are uploaded before any server operations are fetched. Any exception ends the
        /// run with false after a fatal log. Cancellation is logged the same way rather than
        /// rethrown.
        /// </summary>
        private async Task<bool> DoSync(SyncType syncType, CancellationToken? cancellationToken)
        {
            try
            {
                var isInitialSync = syncType == SyncType.Initial;

                // create id, always delta sync
                _syncIdentifier = await CreateSyncIdentifier(isInitialSync).ConfigureAwait(continueOnCapturedContext: false);

                // start synchronization process
                var syncConfiguration = await StartSynchronization(syncType, isInitialSync, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // Stores the password encryption type from the server client configuration in the
                // application state before any data is applied.
                await UpdateSyncConfiguration(syncConfiguration).ConfigureAwait(continueOnCapturedContext: false);

                // determine which changes should be send to the server
                await UploadChanges(syncConfiguration.SyncChanges, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                // send them to the server and update database until update-page does not return with a valid result set
                await ProcessOperations(syncType, syncConfiguration, _actionsCaller, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                // acknowledge operations
                await ProcessOperations(syncType, syncConfiguration, _counterActionsCaller, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                return true;
            }
            catch (Exception exception)
            {
                Logger.Default.LogExceptionWithMetrics(exception, nameof(LogLevel.Fatal));
                return false;
            }
        }

        private async Task<ISyncId> CreateSyncIdentifier(bool initialSync)
        {
            var syncId = await _syncIdFactory.Create(initialSync).ConfigureAwait(continueOnCapturedContext: false);
            return new SyncId(syncId);
        }

        private async Task<ISyncConfiguration> StartSynchronization(SyncType syncType, bool initialSync, CancellationToken? cancellationToken)
        {
            // initial sync must always be a complete synchronization for all requested tables
            var deltaSync = !initialSync;

            // Without a security token the key passed on is null. Page requests still pass
            // SecurityToken unchecked.
            var encryptionKey = _serverFeatureSet.HasSecurityToken ? _serverFeatureSet.SecurityToken : null;

            var syncConfiguration = await _databaseHandler.GetSyncConfiguration(_syncIdentifier.ID, syncType, deltaSync, encryptionKey, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            return syncConfiguration;
        }

        private Task UpdateSyncConfiguration(ISyncConfiguration syncConfiguration)
        {
            var passwordEncryption = PasswordEncryptionTypeHelper.Parse(syncConfiguration.AMClientConfig.PasswordEncryptionType);
            _applicationStates.PasswordEncryption.Value = passwordEncryption;

            return Task.CompletedTask;
        }

        private Task UploadChanges(IReadOnlyCollection<SyncChangeBase> syncChanges, CancellationToken? cancellationToken)
        {
            // The uncompressed JSON length is what is reported to metrics; the compressed stream
            // is what is uploaded.
            var changesJsonString = syncChanges.SerializeNewtonsoft(out _);
            var compressStream = changesJsonString.Compress();

            // save metrics
            _onlineBackend.SaveSyncMetrics(Guid.NewGuid().ToString(), _syncIdentifier.ID.ToString(), DateTime.UtcNow, _deviceInfoProvider.DeviceIdentifier, changesJsonString.Length);

            // Neither this call nor SaveSyncMetrics is awaited here, so this method completes as
            // soon as both calls return.
            _onlineBackend.UpdateClientChanges(_syncIdentifier.ID, compressStream);

            return Task.CompletedTask;
        }

        private async Task ProcessOperations(SyncType syncType, ISyncConfiguration syncConfiguration, IOperationCaller caller, CancellationToken? cancellationToken)
        {
            var pageIndex = 0;
            // Page 1 is fetched here only to read TotalNumberPages and the summary; ProcessPage
            // below fetches page 1 again before applying it, so the first page is requested twice
            // per pass. pageIndex is zero-based while the server call takes a one-based number.
            var operationSet = await LoadOperationPage(caller, pageIndex, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            // Page 1 is applied and acknowledged before any other page starts, so pages 2..N only
            // run once the first page has completed without an exception.
            await ProcessPage(syncConfiguration, caller, 1, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            StoreSyncSummary(operationSet);

            var totalPages = operationSet.TotalNumberPages;
            // The sequence is lazy: each ProcessPage task is created only when Enqueue pulls it,
            // so no page request starts before the batching decides to run it.
            var tasks = ProcessOperationsForOtherPages(syncConfiguration, caller, totalPages, cancellationToken);

            // Runs pages 2..N with at most BATCH_SIZE (8) running at once. For TotalNumberPages =
            // 20 that is 19 pages, run as batches of 8, 8 and 3 if Enqueue batches in fixed
            // groups. With one page or zero pages the sequence is empty and nothing more runs.
            await tasks.Enqueue(BATCH_SIZE, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        private async Task<SyncOperationSet> LoadOperationPage(IOperationCaller caller, int pageIndex, CancellationToken? cancellationToken)
        {
            // Converts the zero-based index to the one-based page number the caller expects:
            // pageIndex 0 asks for page 1.
            var nextPageIndex = pageIndex + 1;

            var operationSet = await caller.GetOperations(_syncIdentifier.ID, _serverFeatureSet.SecurityToken, nextPageIndex, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // A missing set or a null Operations list is treated as fatal. The UiException reaches
            // DoSync, which logs it and returns false, so the remaining passes, including
            // acknowledgement, do not run.
            if (operationSet?.Operations == null)
                throw new UiException("Operation set not provided!");

            return operationSet;
        }

        private IEnumerable<Task> ProcessOperationsForOtherPages(ISyncConfiguration syncConfiguration, IOperationCaller caller, int totalPages, CancellationToken? cancellationToken)
        {
            for (var pageNumber = 2; pageNumber <= totalPages; pageNumber++)
            {
                yield return ProcessPage(syncConfiguration, caller, pageNumber, cancellationToken);
            }
        }

        private async Task ProcessPage(ISyncConfiguration syncConfiguration, IOperationCaller caller, int pageNumber, CancellationToken? cancellationToken)
        {
            // pageNumber is one-based, so it is shifted back to an index here and forward again in
            // LoadOperationPage: pageNumber 3 becomes index 2, and page 3 is requested.
            var operationSet = await LoadOperationPage(caller, pageNumber - 1, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // LoadOperationPage already throws on the same condition, so this check never fires.
            if (operationSet?.Operations == null)
                throw new UiException("Operation set not provided!");

            await ExecutePageOperations(syncConfiguration, caller, operationSet.Operations, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        private async Task ExecutePageOperations(ISyncConfiguration syncConfiguration, IOperationCaller caller, List<SyncOperationBase> operations, CancellationToken? cancellationToken)
        {
            var results = await UpdateDatabase(syncConfiguration, operations, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            // Results are acknowledged per page right after that page is written, so a failure on
            // a later page leaves earlier pages written and acknowledged.
            await caller.AcknowledgeOperations(_syncIdentifier.ID, results, _serverFeatureSet.SecurityToken, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        private void StoreSyncSummary(SyncOperationSet operationSet)
        {
            var syncSummary = operationSet?.Summary;
            if (syncSummary == null)
                return;

            _applicationStates.SyncSummary.Value = syncSummary;
        }

        private async Task<IEnumerable<SyncResult>> UpdateDatabase(ISyncConfiguration syncConfiguration, IEnumerable<SyncOperationBase> operations, CancellationToken? cancellationToken)
        {
            // Groups by the concatenated text of table type and operation type, for example
            // "DataObject" + "Create" gives "DataObjectCreate". The case labels below build their
            // keys with nameof, so a renamed enum member stops matching and reaches the default
            // branch.
            var tableGroups = operations.GroupBy(item => $"{item.TableType}{item.OperationType}").ToArray();
            // An empty page yields an empty result array, so an empty acknowledgement is still
            // sent.
            if (!tableGroups.Any())
                return new SyncResult[0];

            // The capacity is a hint only; one group can add many results.
            var results = new List<SyncResult>(tableGroups.Length + 1);

            foreach (var groupedTables in tableGroups)
            {
                // Groups run one after another in the order GroupBy first met each key, so a
                // page's creates and deletes for one table are applied in the order their first
                // operation appeared, not in operation order.
                switch (groupedTables.Key)
                {
                    case nameof(ObjectType.DataObject) + nameof(OperationType.Create):
                    case nameof(ObjectType.DataObject) + nameof(OperationType.Update):
                        {
                            // Distinct relies on the equality defined by DataObjectSyncOperation.
                            // Duplicates that compare equal are applied and acknowledged once.
                            var operationsUnique = groupedTables.Cast<DataObjectSyncOperation>().Distinct().ToArray();
                            var syncResults = await ExecuteCreateAndUpdateOperations(syncConfiguration, operationsUnique, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(syncResults);
                            break;
                        }

                    case nameof(ObjectType.DataObject) + nameof(OperationType.Delete):
                        {
                            // Operations without a DataObjectId give no key, but the whole group
                            // is still passed along with the keys for the handler to produce
                            // results.
                            var primaryKeys = groupedTables
                                .Cast<DataObjectSyncOperation>()
                                .Where(operation => operation.DataObject.DataObjectId.HasValue)
                                .Select(operation => operation.DataObject.DataObjectId.Value)
                                .Distinct()
                                .ToArray();

                            var deleteResults = await _databaseHandler.DeleteDataObjects(syncConfiguration, groupedTables, primaryKeys, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(deleteResults);
                            break;
                        }

                    case nameof(ObjectType.Link) + nameof(OperationType.Create):
                    case nameof(ObjectType.Link) + nameof(OperationType.Update):
                        {
                            var linkOperations = groupedTables.Cast<LinkSyncOperation>().ToList();
                            await CreateOrUpdateLinks(linkOperations).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(linkOperations.Select(GenerateCreateSyncResult));
                            break;
                        }
                    case nameof(ObjectType.View) + nameof(OperationType.Create):
                    case nameof(ObjectType.View) + nameof(OperationType.Update):
                        {
                            var viewsSyncOperations = groupedTables.Cast<ViewSyncOperation>().ToList();
                            await CreateOrUpdateViews(viewsSyncOperations, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(viewsSyncOperations.Select(GenerateCreateSyncResult));
                            break;
                        }

                    case nameof(ObjectType.RebateList) + nameof(OperationType.Create):
                        {
                            var operationsUnique = groupedTables.Cast<RebateListOperation>().Distinct().ToArray();
                            var syncResults = await _databaseHandler.CreateRebateLists(operationsUnique, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(syncResults);
                            break;
                        }

                    case nameof(ObjectType.RebateList) + nameof(OperationType.Delete):
                        {
                            var primaryKeys = groupedTables
                                .Cast<RebateListOperation>()
                                .Where(operation => operation.RecordId.HasValue)
                                .Select(operation => operation.RecordId.Value)
                                .Distinct()
                                .ToArray();

                            var deleteResults = await _databaseHandler.DeleteRebateLists(syncConfiguration, groupedTables, primaryKeys, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(deleteResults);
                            break;
                        }

                    case nameof(ObjectType.AddressRebateList) + nameof(OperationType.Create):
                        {
                            var operationsUnique = groupedTables.Cast<AddressRebateListOperation>().Distinct().ToArray();
                            var syncResults = await _databaseHandler.CreateAddressRebateLists(operationsUnique, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(syncResults);
                            break;
                        }

                    case nameof(ObjectType.AddressRebateList) + nameof(OperationType.Delete):
                        {
                            var primaryKeys = groupedTables
                                .Cast<AddressRebateListOperation>()
                                .Where(operation => operation.RecordId.HasValue)
                                .Select(operation => operation.RecordId.Value)
                                .Distinct()
                                .ToArray();

                            var deleteResults = await _databaseHandler.DeleteAddressRebateLists(syncConfiguration, groupedTables, primaryKeys, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(deleteResults);
                            break;
                        }
                    case nameof(ObjectType.PriceList) + nameof(OperationType.Create):
                        {
                            var operationsUnique = groupedTables.Cast<PriceListOperation>().Distinct().ToArray();
                            var syncResults = await _databaseHandler.CreatePriceLists(operationsUnique, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(syncResults);
                            break;
                        }

                    case nameof(ObjectType.PriceList) + nameof(OperationType.Delete):
                        {
                            var primaryKeys = groupedTables
                                .Cast<PriceListOperation>()
                                .Where(operation => operation.RecordId.HasValue)
                                .Select(operation => operation.RecordId.Value)
                                .Distinct()
                                .ToArray();

                            var deleteResults = await _databaseHandler.DeletePriceLists(syncConfiguration, groupedTables, primaryKeys, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(deleteResults);
                            break;
                        }
                    // Unlike the other create branches, the group is passed without Distinct or a
                    // cast, so any deduplication is left to the handler.
                    case nameof(ObjectType.PromotionGroup) + nameof(OperationType.Create):
                        {
                            var deleteResults = await _databaseHandler.CreatePromotionGroups(groupedTables, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(deleteResults);
                            break;
                        }
                    case nameof(ObjectType.PromotionGroup) + nameof(OperationType.Delete):
                        {
                            var primaryKeys = groupedTables
                                .Cast<PromotionGroupSyncOperation>()
                                .Where(operation => operation.RecordId.HasValue)
                                .Select(operation => operation.RecordId.Value)
                                .Distinct()
                                .ToArray();

                            var deleteResults = await _databaseHandler.DeletePromotionGroups(syncConfiguration, groupedTables, primaryKeys, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(deleteResults);
                            break;
                        }
                    case nameof(ObjectType.SalesList) + nameof(OperationType.Create):
                        {
                            var salesListsOperations = groupedTables.Cast<SyncSalesOperation>().ToList();
                            // The sales list handler produces no results, so every operation,
                            // duplicates included, is acknowledged as created whatever its
                            // operation type.
                            await CreateOrUpdateSalesList(salesListsOperations).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(salesListsOperations.Select(GenerateCreateSyncResult));
                            break;
                        }

                    case nameof(ObjectType.ConditionDefinition) + nameof(OperationType.Create):
                        {
                            var condDefsOperations = groupedTables.Cast<ConditionDefinitionOperation>().ToList();
                            var createResults = await _databaseHandler.CreateConditionDefs(syncConfiguration, condDefsOperations, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(createResults);
                            break;
                        }

                    case nameof(ObjectType.ConditionDefinition) + nameof(OperationType.Delete):
                        {
                            // record_id is used as-is with no HasValue filter, unlike the other
                            // delete branches.
                            var primaryKeys = groupedTables
                                .Cast<ConditionDefinitionOperation>()
                                .Select(operation => operation.record_id)
                                .Distinct()
                                .ToArray();

                            var deleteResults = await _databaseHandler.DeleteConditionDefs(syncConfiguration, groupedTables, primaryKeys, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(deleteResults);
                            break;
                        }

                    case nameof(ObjectType.PriceConditionDefinition) + nameof(OperationType.Create):
                        {
                            var condDefsOperations = groupedTables.Cast<PriceConditionDefinitionOperation>().ToList();
                            var createResults = await _databaseHandler.CreatePriceCondDefs(syncConfiguration, condDefsOperations, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(createResults);
                            break;
                        }

                    case nameof(ObjectType.PriceConditionDefinition) + nameof(OperationType.Delete):
                        {
                            var primaryKeys = groupedTables
                                .Cast<PriceConditionDefinitionOperation>()
                                .Select(operation => operation.record_id)
                                .Distinct()
                                .ToArray();

                            var deleteResults = await _databaseHandler.DeletePriceCondDefs(syncConfiguration, groupedTables, primaryKeys, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            results.AddRange(deleteResults);
                            break;
                        }

                    // An unknown table and operation pair, such as a Link delete or a RebateList
                    // update, throws. That fails the whole page, and DoSync stops the run.
                    default:
                        {
                            throw new UiException($"Invalid grouping key: {groupedTables.Key}");
                        }
                }
            }

            return results;
        }

        /// <summary>
        /// The results come from the operations themselves once the write completes, so they do not
        /// show whether a record's write succeeded.
        /// </summary>
        private async Task<IEnumerable<SyncResult>> ExecuteCreateAndUpdateOperations(ISyncConfiguration syncConfiguration, SyncOperationBase[] operations, CancellationToken? cancellationToken)
        {
            var multipleOperations = operations.Cast<DataObjectSyncOperation>().ToArray();

            await CreateOrUpdateDataObjects(syncConfiguration, multipleOperations, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            return GenerateSyncResults(operations);
        }

        private Task CreateOrUpdateDataObjects(ISyncConfiguration syncConfiguration, DataObjectSyncOperation[] operations, CancellationToken? cancellationToken)
        {
            return _databaseHandler.CreateUpdateDataObjects(syncConfiguration, operations, cancellationToken);
        }

        private Task CreateOrUpdateLinks(List<LinkSyncOperation> linkOperations)
        {
            return _linkDatabaseHandler.CreateOrUpdateLinks(linkOperations);
        }

        /// <summary>
        /// Document views get their link or file record prepared first, then all views, documents
        /// or not, are written in one call.
        /// </summary>
        private async Task CreateOrUpdateViews(List<ViewSyncOperation> viewSyncOperations, CancellationToken? cancellationToken)
        {
            var viewOperations = new List<ViewSyncOperation>();

            foreach (var viewOperation in viewSyncOperations)
            {
                if (viewOperation.ViewObject is Document viewObject)
                {
                    await AddViewDataToViewAsync(viewObject, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                }

                viewOperations.Add(viewOperation);
            }

            await _viewObjectDatabaseHandler.CreateOrUpdateViews(viewOperations, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Failures are logged and swallowed, so a view whose file or link record could not be
        /// prepared is still stored and acknowledged. Document types other than Link and File are
        /// skipped.
        /// </summary>
        private async Task AddViewDataToViewAsync(IViewObject viewObject, CancellationToken? cancellationToken)
        {
            try
            {
                switch (viewObject.DocumentType)
                {
                    case DocumentType.Link:
                        {
                            await _documentFileRepository.AddLinkAsync(viewObject, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            break;
                        }

                    case DocumentType.File:
                        {
                            var fileName = Path.GetFileName(viewObject.DocLink);
                            // Only a placeholder record is created here, with no content and a -1
                            // argument; the file itself is not fetched during sync.
                            await _documentFileRepository.CreateOrUpdateFileRecordAsync(viewObject.GGUID, false, fileName, null, -1, viewObject.ClientSize, cancellationToken: cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            break;
                        }

                    default:
                        return;
                }
            }
            catch (Exception exception)
            {
                Logger.Default.LogErrorWithMetrics(exception);
            }
        }

        /// <summary>
        /// Creates and updates are written in separate transactions, so a failed update leaves the
        /// committed creates in place. Anything other than Create counts as an update. Cleanup is
        /// skipped if either write throws.
        /// </summary>
        private async Task CreateOrUpdateSalesList(IEnumerable<SyncSalesOperation> salesListOperations)
        {
            var salesListOperationsDistinct = salesListOperations.Distinct();
            var salesListBoSbCreate = new List<SalesListBoSb>();
            var salesListBoSbUpdate = new List<SalesListBoSb>();

            foreach (var salesListOperation in salesListOperationsDistinct)
            {
                var salesListShared = salesListOperation.Document;

                var salesListBoSb = new SalesListBoSb
                {
                    GGUID = salesListShared.GGUID,
                    Id = salesListShared.Id,
                    Creator = salesListShared.Creator,
                    CreateDate = salesListShared.CreateDate,
                    Change_User = salesListShared.Change_User,
                    Change_Date = salesListShared.Change_Date,
                    SalesList_Location = salesListShared.SalesList_Location,
                    SalesList_Date = salesListShared.SalesList_Date,
                    Version = salesListShared.Version,
                    Description = salesListShared.Description,
                    Artnos = salesListShared.Artnos,
                    Min_Number_Of_Artnos = salesListShared.Min_Number_Of_Artnos,
                    FrequenceInLot = salesListShared.FrequenceInLot,
                    TotalMaterialsValue = salesListShared.TotalMaterialsValue,
                    SalesList_Address_1 = salesListShared.SalesList_Address_1,
                    SalesList_Address_2 = salesListShared.SalesList_Address_2,
                    SalesList_Address_3 = salesListShared.SalesList_Address_3,
                    Nr_Of_Artnos_With_Target = salesListShared.Nr_Of_Artnos_With_Target,
                    Total_Article_Stock = salesListShared.Total_Article_Stock
                };

                if (salesListOperation.OperationType.Equals(OperationType.Create))
                    salesListBoSbCreate.Add(salesListBoSb);
                else
                    salesListBoSbUpdate.Add(salesListBoSb);
            }

            var transactionContextFactory = TransactionContext.Current;

            if (salesListBoSbCreate.Count != 0)
            {
                using (var transactionContext = transactionContextFactory.CreateTransactionContext())
                {
                    await _salesListDatabaseHandler.CreateSalesList(salesListBoSbCreate).ConfigureAwait(continueOnCapturedContext: false);
                    transactionContext.SetComplete();
                }
            }

            if (salesListBoSbUpdate.Count != 0)
            {
                using (var transactionContext = transactionContextFactory.CreateTransactionContext())
                {
                    await _salesListDatabaseHandler.UpdateSalesList(salesListBoSbUpdate).ConfigureAwait(continueOnCapturedContext: false);
                    transactionContext.SetComplete();
                }
            }

            transactionContextFactory.Cleanup();
        }

        private async Task UpdateOperationDataObjectFiles(DataObjectSyncOperation[] operations, CancellationToken? cancellationToken)
        {
            var updateFileTasks = GetUpdateFileTasks(operations, cancellationToken);

            // The tasks are lazy. AddSortItem runs for each operation as the sequence is consumed,
            // so the sort list fills while batching runs, not before.
            await updateFileTasks.EnqueueAndSortBatch(BATCH_SIZE, _documentFileRepository.GetSortList(), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Every operation's GGUID is added to the sort list, even for types that produce no task.
        /// </summary>
        private IEnumerable<Task> GetUpdateFileTasks(DataObjectSyncOperation[] operations, CancellationToken? cancellationToken)
        {
            foreach (var operation in operations)
            {
                var dataObject = operation.DataObject;
                _documentFileRepository.AddSortItem(dataObject.GGUID);

                switch (dataObject.DataObjectType)
                {
                    case DataObjectType.Email:
                        {
                            yield return UpdateEmailFilesAsync(dataObject, cancellationToken);
                            break;
                        }

                    case DataObjectType.Document:
                        {
                            yield return UpdateDocumentFileAsync(dataObject, cancellationToken);
                            break;
                        }

                    case DataObjectType.Product:
                        {
                            yield return UpdateProductImageAsync(dataObject, cancellationToken);
                            break;
                        }

                    default:
                        continue;
                }
            }
        }

        private async Task UpdateEmailFilesAsync(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            if (!(dataObject is EmailHeader || dataObject is EmailHeaderUnit))
                return;

            await UpdateEmailBodyAsync(dataObject, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            await UpdateEmailAttachmentsAsync(dataObject, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        private Task UpdateEmailBodyAsync(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            // this is a sent email which contains the server side path
            if (dataObject is EmailHeaderUnit unit)
                dataObject = unit.GetShadow();

            if (!(dataObject is EmailHeader email) || !email.BodyIsOnline)
                return Task.CompletedTask;

            var length = _deviceDependentSizeCalculator.SmallFileSize;

            return ExecuteRecordFileDownloadAsync(() => email.GetBodyAsync(length), cancellationToken);
        }

        private Task UpdateEmailAttachmentsAsync(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            // this is a sent email which contains the server side path
            if (dataObject is EmailHeaderUnit unit)
                dataObject = unit.GetShadow();

            if (!(dataObject is EmailHeader email) || !email.AttachmentsAreOnline)
                return Task.CompletedTask;

            var length = _deviceDependentSizeCalculator.LargeFileSize;

            return ExecuteRecordFileDownloadAsync(() => email.GetAttachmentsAsync(length), cancellationToken);
        }

        private Task UpdateDocumentFileAsync(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            if (!(dataObject is InternalDocument document))
                return Task.CompletedTask;

            var length = _deviceDependentSizeCalculator.DocumentThumbnailFileSize;

            return ExecuteRecordFileDownloadAsync(() => document.GetImageAsync(length), cancellationToken);
        }

        private async Task UpdateProductImageAsync(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            // ProductImageIsOnline is treated as a nullable flag, and only true triggers a
            // download.
            if (!(dataObject is Product material) || material.ProductImageIsOnline != true)
                return;

            var length = _deviceDependentSizeCalculator.ProductImageThumbnailFileSize;

            try
            {
                using (var stream = await material.GetProductImageAsync(length).ConfigureAwait(continueOnCapturedContext: false))
                {
                    // An empty or null stream leaves the repository untouched. A missing file on
                    // the server instead stores a null image, so the record is marked as having no
                    // image.
                    if (!HasContent(stream))
                        return;

                    await _documentFileRepository.AddProductImageAsync(dataObject.GGUID, stream, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            catch (FaultException<FileNotFoundException> exception)
            {
                await _documentFileRepository.AddProductImageAsync(dataObject.GGUID, null, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                // This will be handled by the service author (#9537)
                JsonConvert.SerializeObject(exception);
            }
        }

        private bool HasContent(Stream stream)
        {
            var hasContent = stream?.Length > 0;
            return hasContent;
        }

        private Task ExecuteRecordFileDownloadAsync(Func<Task> downloadFunc, CancellationToken? cancellationToken)
        {
            // Each file download is tried up to MAX_FILE_TRY_COUNT (5) times by the helper.
            return OfflineFileHelper.DownloadFilesWithRetryAsync(downloadFunc, MAX_FILE_TRY_COUNT, cancellationToken);
        }

        /// <summary>
        /// Only the listed operation types produce results. Any other type is skipped silently, so
        /// it is never acknowledged.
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

                    default:
                        {
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// The ETag is sent back as the new checksum. The other result builders echo an identifier
        /// as the checksum instead.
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

/*
 * Serves a pageable, searchable list of the address records in one distribution list, merging
 * server results with the unsaved additions and removals cached on the list's SavingDataObject.
 * Initialize resolves the Address type definition, and SetSourceDistributionList must be called
 * before any load, because LoadPagedMassDataAsync reads DistributionList directly. Each load first
 * cancels the previous one through AbortLoading, which installs the token that the backend call
 * then uses. A list that is still new skips the backend and shows only cached additions. The
 * search methods store the criteria, raise SearchCriteriaChanged, reset, and (except ClearSearch)
 * reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Context;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Distribution
{
    public class DistributionListContactsMassDataContextItem : GenericPageableMassDataContextItemBase,
        IMassDataContextItemWithSearch
    {
        /// <summary>
        /// Guards the cancel-and-replace of _loadCancellationTokenSource so that two concurrent
        /// aborts cannot interleave.
        /// </summary>
        private readonly object _loadLock = new object();

        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IFieldResolverService _fieldResolverService;
        private readonly IServerFeatureSet _serverFeatureSet;

        internal ICoreDataObject DistributionList { get; private set; }

        private IObjectTypeDefinition _objectTypeDefinition;

        /// <summary>
        /// Null when the wrapped object is not a SavingDataObject, in which case HasCachedChanges
        /// is false and no merging happens.
        /// </summary>
        private SavingDataObject SavingDataObject
        {
            get { return DistributionList.WrappedDataObject as SavingDataObject; }
        }

        private bool HasCachedChanges
        {
            get { return SavingDataObject?.IsAssociatedRecordListDirty ?? false; }
        }

        [UsedImplicitly]
        public ObjectType ObjectType { get; private set; }

        private CancellationTokenSource _loadCancellationTokenSource;

        public DistributionListContactsMassDataContextItem(IBackend backend,
            ICoreDataObjectFactory coreDataObjectFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IFieldResolverService fieldResolverService, IServerFeatureSet serverFeatureSet)
            : base(null)
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _fieldResolverService = fieldResolverService;
            _serverFeatureSet = serverFeatureSet;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // If no Address definition exists, SummaryConfiguration and ObjectType are left unset.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address, out _objectTypeDefinition))
            {
                return;
            }

            SummaryConfiguration = SummaryConfiguration.Create(_objectTypeDefinition);
            ObjectType = _objectTypeDefinition.ObjectType;
        }

        public void SetSourceDistributionList(ICoreDataObject distributionListCoreDataObject)
        {
            DistributionList = distributionListCoreDataObject;
        }

        protected override async Task LoadPagedMassDataAsync(int pageIndex, int entriesPerPage)
        {
            // Must run first: it cancels any in-flight request and creates the token passed to the
            // backend call below.
            AbortLoading();
            Message = MassDataMessage.None;

            // A new list has no server-side contacts, so only the cached additions are shown, as
            // page 1.
            if (DistributionList.IsNew)
            {
                CreateCachedOnlyMassData();
                return;
            }

            var resolvedFields = _fieldResolverService.ResolveFieldsForList(ObjectType, SummaryConfiguration);

            try
            {
                var ordering = new QueryOrdering
                {
                    Field = FieldNames.InsertTimestamp,
                    Direction = SortOrderDirection.Descending
                };
                var query = new Query { OrderBy = new[] { ordering } };

                // Example: 20 entries per page with 3 cached removals requests 23, so filtering
                // out up to 3 rows can still leave a full page.
                if (HasCachedChanges)
                {
                    // to make sure we have data for the removed cached contact, since we're using joins, we assume each contact of this page might have been removed
                    entriesPerPage += SavingDataObject.RemovedRecords.Count;
                }

                // The token read here is the one AbortLoading just installed, so a later load
                // cancels this request.
                var distributionListContacts = await _backend.GetAddressesForDistributionListAsync(DistributionList.GGUID, SearchTerm, CreateBackendTags(SearchedTags), query, pageIndex, entriesPerPage, resolvedFields, _loadCancellationTokenSource.Token);

                // The merge runs for every loaded page, so cached additions are prepended to
                // whichever page is fetched.
                var mergedList = CreateListWithCachedChanges(distributionListContacts);

                var massData = _coreDataObjectFactory.CreateCoreMassData(mergedList, ObjectType);

                UpdatePagedMassData(pageIndex, massData);

                Message = this.GetSearchMessage();
            }
            catch (OfflineNotSupportedException)
            {
                Message = MassDataMessage.OfflineNotSupported;
            }
            catch (NoConnectionException)
            {
                // Without a connection, only an active search term produces a message; plain
                // browsing leaves Message at None.
                if (!string.IsNullOrEmpty(SearchTerm))
                {
                    Message = MassDataMessage.OfflineNotSupported;
                }
            }
            catch (Exception e) when (e is TaskCanceledException || e is BackendException)
            {
            }
        }

        public override void AbortLoading()
        {
            base.AbortLoading();

            lock (_loadLock)
            {
                _loadCancellationTokenSource?.Cancel();
                // The fresh source serves the next load; the cancelled one stays with whichever
                // request already captured its token.
                _loadCancellationTokenSource = new CancellationTokenSource();
            }
        }

        private void CreateCachedOnlyMassData()
        {
            var emptyList = new DataObjectList(Array.Empty<IDataObject>());
            var mergedList = CreateListWithCachedChanges(emptyList);

            var massData = _coreDataObjectFactory.CreateCoreMassData(mergedList, ObjectType);

            // Cached-only data is always stored as page 1, whatever page was requested.
            UpdatePagedMassData(1, massData);
        }

        /// <summary>
        /// Returns the input unchanged when nothing is cached; otherwise it copies the list, puts
        /// additions first and drops removed records. Example: server [A, B, C], added [D], removed
        /// [B] gives [D, A, C].
        /// </summary>
        private IDataObjectList CreateListWithCachedChanges(IDataObjectList existingList)
        {
            if (!HasCachedChanges)
            {
                return existingList;
            }

            var updatedDataObjects = existingList.Objects.ToList();

            if (SavingDataObject.AddedRecords.Any())
            {
                updatedDataObjects.InsertRange(0, SavingDataObject.AddedRecords);
            }

            if (!SavingDataObject.RemovedRecords.Any())
            {
                return new DataObjectList(updatedDataObjects);
            }

            // A removal matches on both GGUID and object type name, so an object of another type
            // with the same GGUID is kept.
            updatedDataObjects.RemoveAll(dataObject => SavingDataObject.RemovedRecords.Any(removedRecord => removedRecord.GGUID == dataObject.GGUID && removedRecord.ObjectTypeName.Equals(dataObject.ObjectTypeName)));

            return new DataObjectList(updatedDataObjects);
        }

        public string SearchTerm { get; private set; } = string.Empty;

        public bool TagSearchAvailable
        {
            // Tag search needs the server's smart-tag feature and an Address type that supports
            // tags.
            get { return _serverFeatureSet.SmartTags.IsAvailable && TagUtils.AreTagsSupported(_objectTypeDefinition); }
        }

        private IReadOnlyCollection<ICoreSmartTag> _searchedTags;

        public IReadOnlyCollection<ICoreSmartTag> SearchedTags
        {
            // Callers never see null: unset or cleared tags read as an empty collection.
            get { return _searchedTags ?? Array.Empty<ICoreSmartTag>(); }
            private set { _searchedTags = value; }
        }

        public event EventHandler SearchCriteriaChanged;

        public async Task ExecuteSearchAsync(string searchTerm)
        {
            SetSearchCriteria(searchTerm, null);

            Reset();

            await LoadAsync();
        }

        public async Task ExecuteSearchAsync(string searchTerm, IEnumerable<ICoreSmartTag> tags)
        {
            // Copies the tags, so later changes to the caller's sequence do not alter the stored
            // criteria. A null sequence makes the List constructor throw before any state changes.
            SetSearchCriteria(searchTerm, new List<ICoreSmartTag>(tags));

            Reset();

            await LoadAsync();
        }

        /// <summary>
        /// Clears the criteria and resets the data without reloading. The caller must trigger the
        /// next load.
        /// </summary>
        public void ClearSearch()
        {
            SetSearchCriteria(string.Empty, null);
            Message = MassDataMessage.None;
            Reset();
        }

        /// <summary>
        /// Both values are assigned before the event fires, so handlers see consistent criteria.
        /// </summary>
        private void SetSearchCriteria(string searchTerm, IReadOnlyCollection<ICoreSmartTag> tags)
        {
            SearchTerm = searchTerm;
            SearchedTags = tags;

            RaiseSearchCriteriaChanged();
        }

        private void RaiseSearchCriteriaChanged()
        {
            SearchCriteriaChanged?.Invoke(this, EventArgs.Empty);
        }

        #region [IContextItemWithCloning implementation]

        /// <summary>
        /// The clone shares this item's services and DistributionList reference. Its mass data is a
        /// new CoreMassData over the same objects.
        /// </summary>
        public virtual IContextItem Clone()
        {
            var clone = new DistributionListContactsMassDataContextItem(_backend, _coreDataObjectFactory, _objectTypeDefinitionRepository, _fieldResolverService, _serverFeatureSet);

            clone.Initialize(Definition);
            clone.PageSize = PageSize;
            clone.Caption = Caption;
            // Raises SearchCriteriaChanged on the clone before anyone can have subscribed to it.
            clone.SetSearchCriteria(SearchTerm, SearchedTags);
            clone.ReplaceMassData(new CoreMassData(MassData.Objects));
            clone.Message = Message;
            clone.DistributionList = DistributionList;

            return clone;
        }

        #endregion
    }
}

/*
 * Pages the email distribution lists linked to one address object, with optional free-text and
 * smart-tag search. Initialize looks up the email distribution list type definition, and
 * LoadInitialAsync then builds the query from it. SetSourceAddress must run before any page loads,
 * since every page request sends that address's GGUID to the backend. Each page load first cancels
 * the previous request through a fresh token source, then sends the current term, tags, query and
 * resolved fields and maps known errors to a MassDataMessage. The search methods store the
 * criteria, raise SearchCriteriaChanged, reset paging and reload, while Clone copies settings,
 * search state, loaded objects and the address into a new instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Context;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Distribution
{
    /// <summary>
    ///     Provides object paging with search functionality for all stacked
    ///     distribution lists for an email exchange of a given partner.
    /// </summary>
    public class DistributionListMassDataContextItem : GenericPageableMassDataContextItemBase, IMassDataContextItemWithSearch
    {
        private readonly IBackend _backend;
        private readonly IFieldResolverService _fieldResolverService;
        /// <summary>
        /// Guards the cancel-and-replace of _loadCancellationTokenSource in AbortLoading, so
        /// concurrent calls cannot interleave the two steps.
        /// </summary>
        private readonly object _loadLock = new object();
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IServerFeatureSet _serverFeatureSet;
        /// <summary>
        /// Null until AbortLoading first runs, and replaced on every call; LoadPagedMassDataAsync
        /// calls AbortLoading first, so its token always exists.
        /// </summary>
        private CancellationTokenSource _loadCancellationTokenSource;
        private IObjectTypeDefinition _objectTypeDefinition;
        private string _searchTerm = String.Empty;
        private IReadOnlyCollection<ICoreSmartTag> _searchedTags;
        /// <summary>
        /// Set only through SetSourceAddress or Clone; every page load reads its GGUID, so it must
        /// be assigned before loading.
        /// </summary>
        internal ICoreDataObject AddressDataObject { get; private set; }

        public ObjectType ObjectType { get; private set; }

        /// <summary>
        ///     Gets the query.
        /// </summary>
        /// <value>
        ///     The query.
        /// </value>
        public Query Query
        {
            get { return GetQuery(); }
            set { UpdateQuery(value); }
        }

        /// <summary>
        /// The base class receives a null progress tracker.
        /// </summary>
        public DistributionListMassDataContextItem(IBackend backend
            , ICoreDataObjectFactory coreDataObjectFactory
            , IObjectTypeDefinitionRepository objectTypeDefinitionRepository
            , IFieldResolverService fieldResolverService, IServerFeatureSet serverFeatureSet) : base((IProgressTracker)null)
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
            IObjectTypeDefinition objectTypeDefinition;
            // If the type definition is not found, this returns early and leaves
            // _objectTypeDefinition, SummaryConfiguration and ObjectType unassigned.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.EmailDistributionList, out objectTypeDefinition)) return;

            _objectTypeDefinition = objectTypeDefinition;

            SummaryConfiguration = SummaryConfiguration.Create(_objectTypeDefinition);
            ObjectType = _objectTypeDefinition.ObjectType;
        }

        protected override async Task LoadInitialAsync()
        {
            await base.LoadInitialAsync();
            // The query is built after the base load, from the definition resolved in Initialize.
            await InitializeQueryAsync(_objectTypeDefinition);
        }

        public void SetSourceAddress(ICoreDataObject addressCoreDataObject)
        {
            AddressDataObject = addressCoreDataObject;
        }

        protected override async Task LoadPagedMassDataAsync(int pageIndex, int entriesPerPage)
        {
            // Cancels any request still in flight and creates the token passed below, so a page
            // from an older request is dropped when a newer load starts.
            AbortLoading();
            Message = MassDataMessage.None;
            // Asks only for the fields that the summary configuration displays in the list.
            IReadOnlyCollection<FieldName> resolvedFields = _fieldResolverService.ResolveFieldsForList(ObjectType, SummaryConfiguration);
            try
            {
                // When no tags are searched, SearchedTags yields an empty array rather than null.
                DataObjectList dataObjects = await _backend.GetDistributionListsForAddressAsync(AddressDataObject.GGUID, SearchTerm, CreateBackendTags(SearchedTags), Query, pageIndex, entriesPerPage, resolvedFields, _loadCancellationTokenSource.Token);

                ICoreMassData pagedMassData = _coreDataObjectFactory.CreateCoreMassData(dataObjects, ObjectType);
                UpdatePagedMassData(pageIndex, pagedMassData);
                Message = this.GetSearchMessage();
            }
            catch (OfflineNotSupportedException)
            {
                Message = MassDataMessage.OfflineNotSupported;
            }
            catch (NoConnectionException)
            {
                // Without a connection, a message is shown only for a search; a plain listing
                // keeps Message at None.
                if (!String.IsNullOrEmpty(SearchTerm))
                    Message = MassDataMessage.OfflineNotSupported;
            }
            catch (Exception ex) when (ex is TaskCanceledException || ex is BackendException)
            {
                // Cancellation by a newer load and backend failures are only logged; the page is
                // not updated and Message stays None.
                Debug.WriteLine($"Exception while searching distribution lists: {ex.Message}");
            }
        }

        public override void AbortLoading()
        {
            base.AbortLoading();
            lock (_loadLock)
            {
                // The null check covers the first call, when no token source exists yet.
                _loadCancellationTokenSource?.Cancel();
                _loadCancellationTokenSource = new CancellationTokenSource();
            }
        }

        // implemented for IMassDataContextItemWithSearch
        public string SearchTerm
        {
            get { return _searchTerm; }
            private set { _searchTerm = value; }
        }

        /// <inheritdoc cref="IMassDataContextItemWithSearch.TagSearchAvailable"/>
        public bool TagSearchAvailable => _serverFeatureSet.SmartTags.IsAvailable && TagUtils.AreTagsSupported(_objectTypeDefinition);

        /// <inheritdoc cref="IMassDataContextItemWithSearch.SearchedTags"/>
        public IReadOnlyCollection<ICoreSmartTag> SearchedTags
        {
            // A null store means no tag filter, and the getter returns an empty array so callers
            // never see null.
            get { return _searchedTags ?? Array.Empty<ICoreSmartTag>(); }
            private set { _searchedTags = value; }
        }

        /// <inheritdoc cref="IMassDataContextItemWithSearch.SearchCriteriaChanged"/>
        public event EventHandler SearchCriteriaChanged;

        public async Task ExecuteSearchAsync(string searchTerm)
        {
            // Passing null tags clears any tag filter from an earlier search.
            SetSearchCriteria(searchTerm, null);
            Reset();
            await LoadAsync();
        }

        public async Task ExecuteSearchAsync(string searchTerm, IEnumerable<ICoreSmartTag> tags)
        {
            // Copies the caller's tags into a new list, so later changes to that sequence do not
            // alter the stored criteria; a null tags argument makes the List constructor throw.
            SetSearchCriteria(searchTerm, new List<ICoreSmartTag>(tags));
            Reset();
            await LoadAsync();
        }

        public void ClearSearch()
        {
            // Resets paging without reloading, unlike ExecuteSearchAsync.
            SetSearchCriteria(string.Empty, null);
            Message = MassDataMessage.None;
            Reset();
        }

        private void SetSearchCriteria(string searchTerm, IReadOnlyCollection<ICoreSmartTag> tags)
        {
            SearchTerm = searchTerm;
            SearchedTags = tags;
            // Raised only after both term and tags are stored, so handlers read a matching pair.
            RaiseSearchCriteriaChanged();
        }

        private void RaiseSearchCriteriaChanged()
        {
            SearchCriteriaChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual IContextItem Clone()
        {
            var massDataContextItem = new DistributionListMassDataContextItem(_backend, _coreDataObjectFactory, _objectTypeDefinitionRepository, _fieldResolverService, _serverFeatureSet);
            // The clone runs its own initialization from the same definition before its state is
            // copied in.
            massDataContextItem.Initialize(Definition);

            massDataContextItem.PageSize = PageSize;
            massDataContextItem.Query = Query;
            massDataContextItem.Caption = Caption;

            massDataContextItem.SearchTerm = SearchTerm;
            // The tag collection is shared by reference between the original and the clone.
            massDataContextItem.SearchedTags = SearchedTags;
            // Gives the clone the objects already loaded here, wrapped in its own mass data
            // container.
            massDataContextItem.ReplaceMassData(new CoreMassData(MassData.Objects));
            massDataContextItem.Message = Message;

            massDataContextItem.AddressDataObject = AddressDataObject;

            return massDataContextItem;
        }
    }
}

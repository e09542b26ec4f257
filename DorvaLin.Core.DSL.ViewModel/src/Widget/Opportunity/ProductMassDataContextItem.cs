/*
 * Provides a pageable, searchable list of product records. Initialize resolves the product object
 * type and its summary configuration. Each page load then runs a keyword product search through
 * the backend, limited by a team filter over all accessible products, and wraps the rows as core
 * mass data. ExecuteSearchAsync sets the term, resets, reloads and sets a result message, while
 * ClearSearch empties the term and resets without reloading. Tag search is not offered, and Clone
 * builds a fresh instance carrying over configuration, term, loaded objects and message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Context;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
	public class ProductMassDataContextItem : GenericPageableMassDataContextItemBase, IMassDataContextItemWithObjectType, IMassDataContextItemWithSearch, ICloneableContextItem
	{
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
	    private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
	    private readonly IServerFeatureSet _serverFeatureSet;
        private readonly ITeamFilterFactory _teamFilterFactory;

        /// <summary>
        /// Starts empty rather than null; during page loads an empty term is sent to the search as
        /// "%".
        /// </summary>
        private string _searchTerm = string.Empty;

        public string SearchTerm
        {
            get { return _searchTerm; }
            // Every assignment raises SearchCriteriaChanged, even when the new value equals the
            // old one.
            set
            {
                _searchTerm = value;
                SearchCriteriaChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Tag search is off, so SearchedTags is always empty and the tag overload of
        /// ExecuteSearchAsync throws.
        /// </summary>
        public bool TagSearchAvailable => false;

        public IReadOnlyCollection<ICoreSmartTag> SearchedTags => Array.Empty<ICoreSmartTag>();

        public event EventHandler SearchCriteriaChanged;

	    public ObjectType ObjectType { get; private set; }


        public ProductMassDataContextItem(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IServerFeatureSet serverFeatureSet, ITeamFilterFactory teamFilterFactory, IProgressTracker progressTracker = null) : base(progressTracker)
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _serverFeatureSet = serverFeatureSet;
            _teamFilterFactory = teamFilterFactory;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Null when Definition is of another type; the summary override passed below is then
            // null too.
            var definition = Definition as DataObjectMassDataContextItemDefinition;

            // If no product type definition is found, ObjectType stays null and every later page
            // load returns without searching.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Product, out var objectTypeDefinition))
            {
                return;
            }

            ObjectType = objectTypeDefinition.ObjectType;
		    SummaryConfiguration = Framework.Data.Summaries.SummaryConfiguration.CreateWithOverride(objectTypeDefinition, definition?.Summary);
        }

	    protected override async Task LoadInitialAsync()
	    {
	        await LoadAsync();
        }

        protected override async Task LoadPagedMassDataAsync(int pageIndex, int entriesPerPage)
		{
		    // Prevent multiple calls to load next page
			AbortLoading();

		    // Without an object type resolved in Initialize there is nothing to search or wrap.
		    if (ObjectType == null)
		    {
		        return;
		    }

		    try
			{
                var searchTerm = SearchTerm;

                if (string.IsNullOrEmpty(searchTerm))
                {
                    searchTerm = "%";
                }

                var teamFilter = _teamFilterFactory.CreateAllAccessible(ObjectTypeNames.Product);

                // Paging is done by the search itself: pageIndex and entriesPerPage go straight
                // through, and the term is matched against the keyword field.
                var productList = await Data.Util.OpportunityUtils.ExecuteProductSearchAsync(_backend, _serverFeatureSet, _objectTypeDefinitionRepository, searchTerm, FieldNames.Keyword, teamFilter, pageIndex, entriesPerPage);

                var coreMassData = _coreDataObjectFactory.CreateCoreMassData(productList, ObjectType);

			    UpdatePagedMassData(pageIndex, coreMassData);
		    }
		    catch (Storage.Common.Backend.Exceptions.OfflineNotSupportedException)
		    {
		        Message = MassDataMessage.OfflineNotSupported;
		    }
            catch (NoConnectionException)
            {
                // A lost connection only yields a message when the user typed a term; with an
                // empty term the list is left as it was, silently.
                if (!string.IsNullOrEmpty(SearchTerm))
                {
                    Message = MassDataMessage.OfflineNotSupported;
                }
            }
            catch (Exception ex) when (ex is TaskCanceledException || ex is BackendException)
            {
                // Intentionally left empty.
            }
        }

        public IContextItem Clone()
        {
            var clone = new ProductMassDataContextItem(_backend, _coreDataObjectFactory, _objectTypeDefinitionRepository, _serverFeatureSet, _teamFilterFactory);
            // The clone is initialized with the same definition before the copied settings and
            // state are applied on top.
            clone.Initialize(Definition);
            clone.PageSize = PageSize;
            clone.Caption = Caption;
            clone.SearchTerm = SearchTerm;
            // The current objects are wrapped in a new CoreMassData for the clone.
            clone.ReplaceMassData(new CoreMassData(MassData.Objects));
            clone.Message = Message;

            return clone;
        }

        public async Task ExecuteSearchAsync(string searchTerm)
        {
            // The message is cleared first and set only after loading, so whatever the page load
            // set (for example OfflineNotSupported) is overwritten by GetSearchMessage.
            Message = MassDataMessage.None;
            SearchTerm = searchTerm;
            Reset();

            await LoadAsync();

            Message = this.GetSearchMessage();
        }

        public Task ExecuteSearchAsync(string searchTerm, IEnumerable<ICoreSmartTag> tags)
        {
            throw new NotSupportedException();
        }

        public void ClearSearch()
        {
            SearchTerm = string.Empty;
            Message = MassDataMessage.None;

            // Only resets; the caller has to trigger any reload.
            Reset();
        }
    }
}

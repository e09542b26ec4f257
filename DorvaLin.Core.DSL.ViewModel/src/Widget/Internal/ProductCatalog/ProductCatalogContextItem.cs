/*
 * Shows a pageable list of products drawn from one of three sources: every accessible product
 * through a backend query, the contents of a saved view, or the favorites held by the local
 * backend. Initialize looks up the product type definition and builds the base query. Each public
 * Load method switches the source, clears the search and then calls LoadAsync, which leads to
 * LoadPagedMassDataAsync for the page being fetched. A search term entered through
 * ExecuteSearchAsync is turned into a wildcard pattern and passed to the two remote sources only.
 */
using VelreRa.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Context;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using QuerySortOrderColumn = LorleRix.DomainEntity.Query.QueryOrdering;
using SortOrderColumn = LorleRix.DomainEntity.SortOrderColumn;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
    public class ProductCatalogContextItem : GenericPageableMassDataContextItemBase, IProductCatalogContextItem
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IBackend _backend;
        private readonly ILocalBackend _localBackend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private string _searchTerm = string.Empty;
        /// <summary>
        /// Stays null when no product type definition is found, and LoadAllContents then passes
        /// null as the query.
        /// </summary>
        private LorleRix.DomainEntity.Query.Query _query;
        private static readonly ILogger Logger = LogManager.Get<ProductCatalogContextItem>();
        private ProductCatalogSourceType _productCatalogSourceType;
        private GUID _viewGuid;
        private string _searchLocation;

        public ICoreDataObject OpportunityCoreDataObject { get; }

        public ObjectType ObjectType { get; private set; }

        /// <summary>
        /// Favorites are fetched in a single call that takes no page index or page size, so paging
        /// is switched off for that source.
        /// </summary>
        public bool PagingEnabled => _productCatalogSourceType != ProductCatalogSourceType.FavoritesContent;

        /// <summary>
        /// Raised before the source type and caption change, so handlers still see the previous
        /// source and caption.
        /// </summary>
        public event EventHandler SourceChanging;
        
        public ProductCatalogContextItem(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBackend backend,
            ILocalBackend localBackend, ICoreDataObjectFactory coreDataObjectFactory,
            ICoreDataObject opportunityCoreDataObject)
            : base(null)
        {
            OpportunityCoreDataObject = opportunityCoreDataObject;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _backend = backend;
            _localBackend = localBackend;
            _coreDataObjectFactory = coreDataObjectFactory;
        }

        protected override void Initialize()
        {
            base.Initialize();
            Caption = Strings.ProductCatalogAllProducts;
            SearchLocation = Caption;
            // When the product definition is missing, Caption and SearchLocation are already set,
            // but ObjectType, SummaryConfiguration and _query keep their defaults.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Product, out var objectTypeDefinition))
            {
                return;
            }

            ObjectType = objectTypeDefinition.ObjectType;
            SummaryConfiguration = SummaryConfiguration.Create(objectTypeDefinition);
            _query = CreateQuery(objectTypeDefinition);
        }

        private LorleRix.DomainEntity.Query.Query CreateQuery(IObjectTypeDefinition objectTypeDefinition)
        {
            if (objectTypeDefinition == null)
            {
                return null;
            }

            // If the definition has no default order columns, sortOrderColumns is null and the
            // query carries no ordering. Otherwise each view column becomes a new query ordering,
            // and its Field and Direction are copied through the SortOrderColumn cast.
            var sortOrderColumns =
                objectTypeDefinition.DefaultViewOrderColumns?.Select<SortOrderColumn, LorleRix.DomainEntity.Query.IQueryOrdering>(
                    viewOrderColumn =>
                    {
                        var queryOrdering = new QuerySortOrderColumn();
                        ((SortOrderColumn)queryOrdering).Field = viewOrderColumn.Field;
                        ((SortOrderColumn)queryOrdering).Direction = viewOrderColumn.Direction;
                        return queryOrdering;
                    })
                    .ToArray();

            // The team filter comes from the type name and admits every team accessible to the
            // user, so it does not narrow results to one team.
            return new LorleRix.DomainEntity.Query.Query
            {
                TeamFilter = TeamFilter.CreateAllAccessible(objectTypeDefinition.ObjectType.Name),
                OrderBy = sortOrderColumns
            };
        }

        public async Task LoadAllProductsAsync()
        {
            // Runs in the order source change, then search clear, then load, so the first load of
            // a new source never reuses the old search term.
            ChangeSource(ProductCatalogSourceType.AllProducts, Strings.ProductCatalogAllProducts);
            ClearSearch();
            await LoadAsync();
        }

        public async Task LoadProductViewAsync(GUID viewGuid, string viewName)
        {
            ChangeSource(ProductCatalogSourceType.ViewContent, viewName);
            // Assigned after ChangeSource, so SourceChanging handlers still see the previous view
            // GUID.
            _viewGuid = viewGuid;
            ClearSearch();
            await LoadAsync();
        }

        public async Task LoadFavoriteProductsAsync()
        {
            ChangeSource(ProductCatalogSourceType.FavoritesContent, Strings.FavoritesViewText);
            ClearSearch();
            await LoadAsync();
        }

        private void ChangeSource(ProductCatalogSourceType sourceType, string caption)
        {
            SourceChanging?.Invoke(this, EventArgs.Empty);
            _productCatalogSourceType = sourceType;
            Caption = caption;
            SearchLocation = Caption;
        }

        protected override async Task LoadPagedMassDataAsync(int pageIndex, int entriesPerPage)
        {
            AbortLoading();
            try
            {
                IDataObjectList dataObjectList = null;
                // A source type that matches no case leaves dataObjectList null, and the method
                // then returns without touching the data or the message.
                switch (_productCatalogSourceType)
                {
                    case ProductCatalogSourceType.ViewContent:
                        {
                            dataObjectList = await LoadViewContent(pageIndex, entriesPerPage);
                            break;
                        }
                    case ProductCatalogSourceType.FavoritesContent:
                        {
                            dataObjectList = await LoadFavoritesContent();
                            break;
                        }
                    case ProductCatalogSourceType.AllProducts:
                        {
                            dataObjectList = await LoadAllContents(pageIndex, entriesPerPage);
                            break;
                        }
                }

                // A null list leaves the current page and Message as they were.
                if (dataObjectList == null)
                {
                    return;
                }

                var coreMassData = _coreDataObjectFactory.CreateCoreMassData(dataObjectList, ObjectType);
                UpdatePagedMassData(pageIndex, coreMassData);
                // The message is recalculated only after the new page is stored, because it
                // depends on the loaded data and the search term.
                Message = this.GetSearchMessage();
            }
            catch (OfflineNotSupportedException)
            {
                Message = MassDataMessage.OfflineNotSupported;
            }
            catch (NoConnectionException)
            {
                // Without a connection, an offline message appears only when a search term is
                // active. Otherwise the message stays as it was and the earlier data stays
                // visible.
                if (!string.IsNullOrEmpty(SearchTerm))
                {
                    Message = MassDataMessage.OfflineNotSupported;
                }
            }
            catch (Exception e) when (e is TaskCanceledException || e is BackendException)
            {
                Logger.Error("Error loading view content.", e);
            }
        }

        private Task<DataObjectList> LoadAllContents(int pageIndex, int entriesPerPage)
        {
            // The search term is sent as the free-text filter together with the prebuilt query,
            // and the last two flags are passed as false.
            return _backend.GetDataObjectList(ObjectTypeNames.Product, _query, GetSearchTermForQuery(), null, pageIndex,
                entriesPerPage, null, false, false);
        }
        
        private Task<DataObjectList> LoadViewContent(int pageIndex, int entriesPerPage)
        {
            return _backend.GetViewContent(ObjectTypeNames.Product, _viewGuid, GetSearchTermForQuery(), null, null,
                null, pageIndex, entriesPerPage, false);
        }

        private Task<DataObjectList> LoadFavoritesContent()
        {
            // Ignores the page arguments and the search term, so favorites always come back as one
            // full list.
            return _localBackend.GetFavoriteDataObjects(ObjectType.Name, null);
        }

        private string GetSearchTermForQuery()
        {
            // Blank input, a lone "*" or a lone "%" returns null, which means no filter. For
            // example, "lap*top" becomes "lap%top", and "**" becomes "%%" because only
            // single-character terms are excluded.
            if (!string.IsNullOrWhiteSpace(SearchTerm) && !SearchTerm.Equals("*") && !SearchTerm.Equals("%"))
            {
                return SearchTerm.Replace('*', '%');
            }

            return null;
        }
        
        /// <summary>
        /// Builds a new item with the same dependencies, then copies the page size, caption, search
        /// term, message and current objects. The objects are wrapped in a new CoreMassData, so the
        /// two items hold separate mass-data containers.
        /// </summary>
        public IContextItem Clone()
        {
            var clone = new ProductCatalogContextItem(_objectTypeDefinitionRepository, _backend, _localBackend, _coreDataObjectFactory, OpportunityCoreDataObject);
            clone.Initialize(Definition);
            clone.PageSize = PageSize;
            clone.Caption = Caption;
            clone.SearchTerm = SearchTerm;
            clone.ReplaceMassData(new CoreMassData(MassData.Objects));
            clone.Message = Message;
            return clone;
        }
        
        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                // The event is raised on every assignment, even when the value is unchanged.
                _searchTerm = value;
                SearchCriteriaChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool TagSearchAvailable => false;

        public IReadOnlyCollection<ICoreSmartTag> SearchedTags => Array.Empty<ICoreSmartTag>();

        public event EventHandler SearchCriteriaChanged;

        public string SearchLocation
        {
            get => _searchLocation;
            set
            {
                _searchLocation = value;
                SearchLocationChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SearchLocationChanged;

        /// <summary>
        /// Clears the message before loading so a stale message is not shown during the load, and
        /// sets it again from the results afterwards. Reset runs before LoadAsync so the new search
        /// starts from an empty paged state.
        /// </summary>
        public async Task ExecuteSearchAsync(string searchTerm)
        {
            Message = MassDataMessage.None;
            SearchTerm = searchTerm;
            Reset();
            await LoadAsync();
            Message = this.GetSearchMessage();
        }

        public Task ExecuteSearchAsync(string searchTerm, IEnumerable<ICoreSmartTag> tags)
        {
            // Tag search is not available for this item, as TagSearchAvailable and the empty
            // SearchedTags also show.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Does not reload. Callers such as the Load methods call LoadAsync themselves after
        /// clearing the search.
        /// </summary>
        public void ClearSearch()
        {
            SearchTerm = string.Empty;
            Message = MassDataMessage.None;
            Reset();
        }
    }
}

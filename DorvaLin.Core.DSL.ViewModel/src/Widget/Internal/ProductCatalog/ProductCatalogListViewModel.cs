/*
 * Shows a paged list of catalog products that is fed by a mass-data context item, and lets the
 * user add a product to the opportunity. Adding either raises the quantity of the product's single
 * existing position or creates a new position. ApplyContext first indexes the opportunity's
 * existing positions by product GUID and then loads the first page. After that, mass-data change
 * events clear, append or replace the observable Items on the main thread. Item view models are
 * cached by product GUID, so later pages and replacements reuse the same instances until the
 * source changes or the view unloads. Scrolling drives two handlers: one requests the next page,
 * and the other queues discount recalculations for the displayed items, which all go through one
 * shared recalculation data object sent to the backend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Collection;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Widget.List.Scrolling;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using IBackendBase = LorleRix.Backend.IBackend;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
    public class ProductCatalogListViewModel : MassDataViewerViewModel
    {
        /// <summary>
        /// Handed to the paging scroll handler together with a delegate that returns the current
        /// item count.
        /// </summary>
        private const int PAGING_ITEMS_THRESHOLD = 2;

        private readonly IImageProviders _imageProviders;
        private readonly IBackendBase _backend;
        private readonly IOpportunityPositionHelper _opportunityPositionHelper;
        private readonly IValueFormatterService _valueFormatterService;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly ISession _session;

        private readonly PagingScrollHandler _pagingScrollHandler;
        private readonly ProductCatalogDisplayedItemsScrollHandler _displayedItemsScrollHandler;

        /// <summary>
        /// Used by ReplaceRange so that old and new items are matched by product GUID instead of by
        /// reference.
        /// </summary>
        private readonly ProductCatalogListItemEqualityComparer _itemEqualityComparer =
            new ProductCatalogListItemEqualityComparer();

        /// <summary>
        /// Holds one view model per product GUID. CreateProductCatalogListItem fills it, and it is
        /// emptied (after calling OnUnload on each entry) on source change and on unload. A cached
        /// item keeps the association it was given when it was created, unless
        /// AddProductFromItemAsync updates it.
        /// </summary>
        private readonly IDictionary<GUID, ProductCatalogListItemViewModel> _itemCache =
            new Dictionary<GUID, ProductCatalogListItemViewModel>();

        /// <summary>
        /// Maps a product to its position only while exactly one position references it.
        /// AssociateProductWithPosition moves a product seen a second time into
        /// _productGuidsWithMultiplePositions, so a GUID is never in both collections.
        /// </summary>
        private readonly IDictionary<GUID, IDependentCoreDataObject> _productGuidToPositionDict =
            new Dictionary<GUID, IDependentCoreDataObject>();

        private readonly ISet<GUID> _productGuidsWithMultiplePositions = new HashSet<GUID>();

        private readonly AsyncQueue _discountCalculationQueue = new AsyncQueue();

        /// <summary>
        /// Resolved on first use, so the object type definition is read once, when the first item
        /// view model is built.
        /// </summary>
        private readonly Lazy<int> _quantityScaleLazy;

        /// <summary>
        /// Created on the first discount calculation and reused for every item; each calculation
        /// overwrites its values before the backend call. _discountCalculationDataObjectList wraps
        /// this same single object.
        /// </summary>
        private IDataObject _discountCalculationDataObject;
        private IDataObjectList _discountCalculationDataObjectList;

        /// <summary>
        /// Exposed to the view. It combines the paging and displayed-items handlers built in the
        /// constructor and is disposed in OnUnload.
        /// </summary>
        public IScrollHandler ScrollHandler { get; }

        public ObservableRangeCollection<ProductCatalogListItemViewModel> Items { get; } =
            new ObservableRangeCollection<ProductCatalogListItemViewModel>();

        private class ProductCatalogListItemEqualityComparer : IEqualityComparer<ProductCatalogListItemViewModel>
        {
            /// <summary>
            /// Equal when x has a non-null ProductGuid that equals y's. If x's GUID is null the
            /// result is false, even when y's is also null.
            /// </summary>
            public bool Equals(ProductCatalogListItemViewModel x, ProductCatalogListItemViewModel y)
            {
                // ReSharper disable once MergeConditionalExpression
                // just want to make sure that operands are not inverted
                return x.ProductGuid?.Equals(y.ProductGuid) ?? false;
            }

            public int GetHashCode(ProductCatalogListItemViewModel obj)
            {
                // ReSharper disable once MergeConditionalExpression
                // just want to make sure that operands are not inverted
                return obj.ProductGuid?.GetHashCode() ?? 0;
            }
        }

        public ProductCatalogListViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            IImageProviders imageProviders,
            ITimerFactory timerFactory,
            IBackend backend,
            IOpportunityPositionHelper opportunityPositionHelper,
            IValueFormatterService valueFormatterService,
            IDeviceInfoProvider deviceInfoProvider,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory,
            ISession session)
            : base(mainThreadDispatcher, commandHandlerFactory)
        {
            _imageProviders = imageProviders;
            _backend = backend;
            _opportunityPositionHelper = opportunityPositionHelper;
            _valueFormatterService = valueFormatterService;
            _deviceInfoProvider = deviceInfoProvider;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _session = session;

            _quantityScaleLazy = new Lazy<int>(GetQuantityScale);

            // The count is read through a delegate, so the handler always sees the live size of
            // Items rather than a snapshot.
            _pagingScrollHandler = new PagingScrollHandler(PAGING_ITEMS_THRESHOLD, () => Items.Count);
            _pagingScrollHandler.BoundaryReached += OnPageBoundaryReached;

            // Receives Items through a delegate; its DisplayedItemsChanged event is what triggers
            // discount calculation for the items on screen.
            _displayedItemsScrollHandler = new ProductCatalogDisplayedItemsScrollHandler(timerFactory, () => Items);
            _displayedItemsScrollHandler.DisplayedItemsChanged += OnDisplayedItemsChanged;

            ScrollHandler = new CombiningScrollHandler(_pagingScrollHandler, _displayedItemsScrollHandler);
        }

        /// <summary>
        /// The order matters. Positions must be indexed before any item is created, because
        /// CreateProductCatalogListItem reads the association only once and caches the item. The
        /// initial ReplaceItems picks up whatever MassData exists after loading, and the
        /// subscriptions come last, so later changes arrive through OnMassDataChanged.
        /// </summary>
        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            await LoadOpportunityPositionsAsync();
            await LoadAfterApplyingContextAsync();

            ReplaceItems(ContextItem.MassData);
            ContextItem.MassDataChanged += OnMassDataChanged;
            if (ContextItem is IProductCatalogContextItem productCatalogContextItem)
            {
                productCatalogContextItem.SourceChanging += OnSourceChanging;
            }
        }

        /// <summary>
        /// The cache is cleared, with OnUnload on each item, before Items is emptied, so products
        /// from the new source get fresh view models.
        /// </summary>
        private void OnSourceChanging(object sender, EventArgs eventArgs)
        {
            ClearCachedItems();
            ClearItems();
        }

        /// <summary>
        /// Reset clears only Items and keeps the cache, so the same products come back as the same
        /// instances. Actions other than these three are ignored.
        /// </summary>
        private void OnMassDataChanged(IMassDataContextItem sender, MassDataChangedEventArgs eventArgs)
        {
            switch (eventArgs.Action)
            {
                case MassDataChangedAction.Reset:
                    ClearItems();
                    break;
                case MassDataChangedAction.Append:
                    AppendItems(eventArgs.NewItems);
                    break;
                case MassDataChangedAction.Replace:
                    ReplaceItems(eventArgs.NewItems);
                    break;
                default:
                    return;
            }
        }

        private async Task LoadAfterApplyingContextAsync()
        {
            if (ContextItem is IProductCatalogContextItem productCatalogContextItem)
            {
                // The page size is set before the first load; context items of other types load
                // with their own settings.
                productCatalogContextItem.PageSize = 20;
            }
            await ContextItem.LoadAsync();
        }

        private void OnPageBoundaryReached(object sender, EventArgs eventArgs)
        {
            // Fire-and-forget through the Forget extension, because the event handler cannot
            // await.
            LoadNextPageAsync().Forget();
        }

        private async Task LoadNextPageAsync()
        {
            // Does nothing unless the context item is a product catalog item with paging enabled.
            if (ContextItem is IProductCatalogContextItem productCatalogContextItem &&
                productCatalogContextItem.PagingEnabled)
            {
                await productCatalogContextItem.LoadNextPageAsync();
            }
        }

        private void ClearItems()
        {
            // Items is observed by the UI, so every mutation of it goes through the main-thread
            // dispatcher.
            MainThreadDispatcher.Invoke(
                () =>
                {
                    Items.Clear();
                });
        }

        private void AppendItems(ICoreMassData coreMassData)
        {
            // The Select is lazy, so CreateProductCatalogListItem runs when AddRange enumerates it
            // inside the dispatched action. A null mass data or null Objects leaves Items
            // unchanged.
            var items =
                coreMassData?.Objects?
                    .Select(CreateProductCatalogListItem); // do not materialize once because of IDependentCoreDataObex (late loading, memory)
            if (items == null)
            {
                return;
            }
            MainThreadDispatcher.Invoke(
                () =>
                {
                    Items.AddRange(items);
                });
        }

        private void ReplaceItems(ICoreMassData coreMassData)
        {
            var items =
                coreMassData?.Objects?
                    .Select(CreateProductCatalogListItem); // do not materialize once because of IDependentCoreDataObex (late loading, memory)
            if (items == null)
            {
                return;
            }
            MainThreadDispatcher.Invoke(
                () =>
                {
                    // Uses the product-GUID comparer to match existing entries; the cache already
                    // returns the same instance for a known product.
                    Items.ReplaceRange(items, _itemEqualityComparer);
                });
        }

        /// <summary>
        /// Returns a cached item as it is. A new item receives the quantity scale, callbacks for
        /// discount calculation and for adding, and its association taken from the position index.
        /// For example, a product referenced by two positions gets MultiplePositions with a null
        /// position.
        /// </summary>
        private ProductCatalogListItemViewModel CreateProductCatalogListItem(ICoreDataObject productCoreDataObject)
        {
            if (!TryGetCachedItem(productCoreDataObject.GGUID, out ProductCatalogListItemViewModel item))
            {
                item = new ProductCatalogListItemViewModel(
                    _imageProviders,
                    _deviceInfoProvider,
                    _valueFormatterService,
                    MainThreadDispatcher,
                    productCoreDataObject,
                    _quantityScaleLazy.Value,
                    CalculateDiscountForItem,
                    (Action<ProductCatalogListItemViewModel>) AddProductFromItem,
                    OwnerForm?.ProgressTracker);
                ProductCatalogListItemAssociation productItemAssociation = GetProductItemAssociation(
                    item.ProductGuid, out IDependentCoreDataObject positionCoreDataObject);
                item.SetOpportunityPositionAssociation(productItemAssociation, positionCoreDataObject);
                CacheItem(item);
            }

            return item;
        }

        /// <summary>
        /// Uses the Scale of the Quantity field of the OpportunityPosition type. If the type, the
        /// field or the scale is missing, it returns 2.
        /// </summary>
        private int GetQuantityScale()
        {
            if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(
                    ObjectTypeNames.OpportunityPosition, out IObjectTypeDefinition objectTypeDefinition) &&
                objectTypeDefinition.Fields.TryGetValue(
                    FieldNames.OpportunityPosition.Quantity, out FieldDefinition quantityFieldDefinition))
            {
                if (quantityFieldDefinition.Scale.HasValue)
                {
                    return quantityFieldDefinition.Scale.Value;
                }
            }
            return 2;
        }

        private void ClearCachedItems()
        {
            foreach (ProductCatalogListItemViewModel item in _itemCache.Values)
            {
                item.OnUnload();
            }
            _itemCache.Clear();
        }

        private bool TryGetCachedItem(GUID productGuid, out ProductCatalogListItemViewModel item)
        {
            return _itemCache.TryGetValue(productGuid, out item);
        }

        private void CacheItem(ProductCatalogListItemViewModel item)
        {
            _itemCache[item.ProductGuid] = item;
        }

        /// <summary>
        /// Rebuilds the index from scratch on each call. It stops with an empty index when there is
        /// no opportunity, no position type, or no position collection on the opportunity.
        /// </summary>
        private async Task LoadOpportunityPositionsAsync()
        {
            _productGuidToPositionDict.Clear();
            _productGuidsWithMultiplePositions.Clear();

            ICoreDataObject opportunityCoreDataObject =
                (ContextItem as IProductCatalogContextItem)?.OpportunityCoreDataObject;
            if (opportunityCoreDataObject == null)
            {
                return;
            }
            if (!_objectTypeDefinitionRepository.TryGetObjectType(
                    ObjectTypeNames.OpportunityPosition, out ObjectType opportunityPositionObjectType) ||
                !opportunityCoreDataObject.DependentObjects.TryGetDependentObjectCollection(
                    opportunityPositionObjectType, out ICoreDependentObjects coreDependentObjects))
            {
                return; // nothing to do if there is no data context collection
            }

            // The dependent collection is loaded before it is enumerated. Positions whose product
            // GUID string is null or empty are skipped.
            await coreDependentObjects.EnsureLoadedAsync();
            foreach (IDependentCoreDataObject positionCoreDataObject in coreDependentObjects.GetObjects(false))
            {
                string productGuidString =
                    positionCoreDataObject[FieldNames.OpportunityPosition.ProductGuid].GetValue<string>();
                if (!string.IsNullOrEmpty(productGuidString))
                {
                    // Explicit conversion from the stored string to GUID.
                    var productGuid = (GUID) productGuidString;
                    AssociateProductWithPosition(productGuid, positionCoreDataObject);
                }
            }
        }

        private ProductCatalogListItemAssociation GetProductItemAssociation(
            GUID productGuid, out IDependentCoreDataObject positionCoreDataObject)
        {
            positionCoreDataObject = null;

            // The multiple-positions set is checked first, because such a product has been removed
            // from the dictionary and would otherwise read as NoPosition.
            if (_productGuidsWithMultiplePositions.Contains(productGuid))
            {
                return ProductCatalogListItemAssociation.MultiplePositions;
            }

            if (_productGuidToPositionDict.TryGetValue(productGuid, out positionCoreDataObject))
            {
                return ProductCatalogListItemAssociation.SinglePosition;
            }

            return ProductCatalogListItemAssociation.NoPosition;
        }

        /// <summary>
        /// Example: positions A, B and C all reference product P. A goes into the dictionary; B
        /// removes P from it and adds P to the set; C is ignored. GetProductItemAssociation then
        /// returns MultiplePositions for P.
        /// </summary>
        private void AssociateProductWithPosition(
            GUID productGuid, IDependentCoreDataObject positionCoreDataObject)
        {
            if (_productGuidsWithMultiplePositions.Contains(productGuid))
            {
                return; // already being tracked as having multiple positions
            }

            if (_productGuidToPositionDict.ContainsKey(productGuid))
            {
                // too late, the product is already in the dictionary, therefore it has multiple positions associated
                _productGuidToPositionDict.Remove(productGuid);
                _productGuidsWithMultiplePositions.Add(productGuid);
                return;
            }

            // no issue tracked before, associate the product with the position
            _productGuidToPositionDict[productGuid] = positionCoreDataObject;
        }

        private void OnDisplayedItemsChanged(IEnumerable<ProductCatalogListItemViewModel> items)
        {
            // Each newly displayed item is queued for recalculation; the item's own
            // RequiresDiscountCalculation check decides later whether any work is done.
            foreach (ProductCatalogListItemViewModel item in items)
            {
                CalculateDiscountForItem(item);
            }
        }

        private void CalculateDiscountForItem(ProductCatalogListItemViewModel item)
        {
            // A missing Opportunity settings object counts as not disabled. The method only
            // enqueues; the work runs when ProcessDiscountCalculationAsync drains the queue.
            if (_session.Settings.Opportunity?.DisableOpportunityCalculation ?? false)
            {
                return;
            }
            _discountCalculationQueue.Enqueue(() => CalculateDiscountForItemAsync(item));
        }

        internal async Task ProcessDiscountCalculationAsync()
        {
            await _discountCalculationQueue.ProcessAllAsync();
        }

        private async Task CalculateDiscountForItemAsync(ProductCatalogListItemViewModel item)
        {
            // Skips items that do not need a calculation and items whose price is zero or
            // negative, and also skips when there is no opportunity.
            if (!item.RequiresDiscountCalculation ||
                !(item.ProductPriceValue > decimal.Zero))
            {
                return;
            }
            ICoreDataObject opportunityCoreDataObject =
                (ContextItem as IProductCatalogContextItem)?.OpportunityCoreDataObject;
            if (opportunityCoreDataObject == null)
            {
                return;
            }

            IDependentCoreDataObject discountCalculationSourcePosition =
                GetDiscountCalculationSourcePositionForItem(item, opportunityCoreDataObject);
            // The source position's values are copied into the shared data object before the
            // backend call, so each call is sent with that item's values.
            InitializeGlobalDiscountCalculationDataObject();
            _opportunityPositionHelper.ApplyValuesToRecalculationDataObject(
                discountCalculationSourcePosition, _discountCalculationDataObject);

            // The backend recalculates for the combined quantity: for example, an existing
            // quantity of 3 plus 2 to add is sent as 5, while SetDiscountedPrice receives 2.
            decimal existingQuantity = item.ExistingPositionQuantity;
            decimal quantityToAdd = item.Quantity.Value;
            decimal? adjustedPrice =
                await CalculateDiscountedPriceAsync(opportunityCoreDataObject, existingQuantity, quantityToAdd);
            item.SetDiscountedPrice(adjustedPrice, quantityToAdd);
        }

        /// <summary>
        /// A template position is created from the product only once per item and stored on the
        /// item, so later recalculations reuse it.
        /// </summary>
        private IDependentCoreDataObject GetDiscountCalculationSourcePositionForItem(
            ProductCatalogListItemViewModel item, ICoreDataObject opportunityCoreDataObject)
        {
            if (item.DiscountCalculationSourcePosition != null)
            {
                return item.DiscountCalculationSourcePosition;
            }

            IDependentCoreDataObject templatePositionCoreDataObject =
                _opportunityPositionHelper.CreatePositionTemplateFromProduct(
                    opportunityCoreDataObject, item.ProductCoreDataObject);
            item.DiscountCalculationSourcePosition = templatePositionCoreDataObject;
            return templatePositionCoreDataObject;
        }

        private void InitializeGlobalDiscountCalculationDataObject()
        {
            // Created once; every later call returns at once.
            if (_discountCalculationDataObject != null)
            {
                return;
            }

            _discountCalculationDataObject = _opportunityPositionHelper.CreateRecalculationDataObject();
            _discountCalculationDataObjectList = new DataObjectList(_discountCalculationDataObject);
        }

        /// <summary>
        /// A BackendException yields null. Other exceptions propagate to the queued task. A null
        /// result list, or one with no objects, also yields null.
        /// </summary>
        private async Task<decimal?> CalculateDiscountedPriceAsync(
            ICoreDataObject opportunityCoreDataObject, decimal existingQuantity, decimal quantityToAdd)
        {
            GUID customerGuid = GetCustomerGuid(opportunityCoreDataObject);
            try
            {
                string quantityField = _opportunityPositionHelper.QuantityField;
                decimal recalculatedQuantity = existingQuantity + quantityToAdd;
                IDataObjectList recalculatedPositionList = await _backend.RecalculateOpportunityPositions(
                    _discountCalculationDataObjectList, recalculatedQuantity, quantityField, customerGuid);
                IDataObject recalculatedPosition = recalculatedPositionList?.Objects.FirstOrDefault();
                return recalculatedPosition?.GetField<decimal?>(_opportunityPositionHelper.AdjustedPriceField);
            }
            catch (BackendException)
            {
                return null;
            }
        }

        private GUID GetCustomerGuid(ICoreDataObject opportunityCoreDataObject)
        {
            string customerGuidString =
                opportunityCoreDataObject?[FieldNames.Opportunity.CustomerGuid].GetValue<string>();
            // A null opportunity or an empty customer GUID string is converted as null.
            return (GUID) (string.IsNullOrEmpty(customerGuidString) ? null : customerGuidString);
        }

        private void AddProductFromItem(ProductCatalogListItemViewModel item)
        {
            // Callback handed to each item; the add runs fire-and-forget.
            AddProductFromItemAsync(item).Forget();
        }

        private async Task AddProductFromItemAsync(ProductCatalogListItemViewModel item)
        {
            // A quantity of zero or less does nothing. A single known position has its quantity
            // raised and is marked dirty. NoPosition creates a position and then records it, so
            // the next add raises that position's quantity. MultiplePositions, or SinglePosition
            // without a position, always adds a new position and leaves the association unchanged.
            if (item.Quantity.Value > decimal.Zero)
            {
                if (item.Association == ProductCatalogListItemAssociation.SinglePosition &&
                    item.AssociatedPosition != null)
                {
                    IncreasePositionQuantity(item.AssociatedPosition, item.Quantity.Value);
                    item.UpdateAssociatedPositionQuantity();
                    item.RecalculateDiscount();
                    SetPositionAsDirty(item.AssociatedPosition);
                }
                else if (item.Association == ProductCatalogListItemAssociation.NoPosition)
                {
                    IDependentCoreDataObject positionCoreDataObject = await AddPositionFromItemAsync(item);
                    if (positionCoreDataObject != null)
                    {
                        // Updates the index and the item together, so both agree that the product
                        // now has one position.
                        AssociateProductWithPosition(item.ProductGuid, positionCoreDataObject);
                        item.SetOpportunityPositionAssociation(
                            ProductCatalogListItemAssociation.SinglePosition, positionCoreDataObject);
                        item.RecalculateDiscount();
                    }
                }
                else
                {
                    await AddPositionFromItemAsync(item);
                }
            }
        }

        private void IncreasePositionQuantity(ICoreDataObject positionCoreDataObject, decimal quantityToAdd)
        {
            // A null quantity counts as zero, for example null plus 2 gives 2.
            decimal quantity =
                (positionCoreDataObject[FieldNames.OpportunityPosition.Quantity].GetValue<decimal?>() ??
                 decimal.Zero) + quantityToAdd;
            positionCoreDataObject[FieldNames.OpportunityPosition.Quantity].SetValue<decimal?>(quantity);
        }

        private async Task<IDependentCoreDataObject> AddPositionFromItemAsync(ProductCatalogListItemViewModel item)
        {
            // Without a ProductCatalogFormParameter on the owner form nothing is added and null is
            // returned, which makes the caller skip updating the association.
            var formParameter = OwnerForm?.Parameters?.GetParameter<ProductCatalogFormParameter>();
            return formParameter == null
                ? null
                : await formParameter.AddPositionFromProductAsync(item.ProductCoreDataObject, item.Quantity.Value);
        }

        private void SetPositionAsDirty(IDependentCoreDataObject positionCoreDataObject)
        {
            positionCoreDataObject.MarkAsDirty();
        }

        /// <summary>
        /// Event handlers are removed before the scroll handler is disposed. The cache is then
        /// cleared, calling OnUnload on every cached item, before the base class unloads.
        /// </summary>
        public override void OnUnload()
        {
            if (ContextItem != null)
            {
                ContextItem.MassDataChanged -= OnMassDataChanged;
            }
            if (ContextItem is IProductCatalogContextItem productCatalogContextItem)
            {
                productCatalogContextItem.SourceChanging -= OnSourceChanging;
            }
            _pagingScrollHandler.BoundaryReached -= OnPageBoundaryReached;
            _displayedItemsScrollHandler.DisplayedItemsChanged -= OnDisplayedItemsChanged;
            ((IDisposable) ScrollHandler).Dispose();
            ClearCachedItems();
            base.OnUnload();
        }
    }
}

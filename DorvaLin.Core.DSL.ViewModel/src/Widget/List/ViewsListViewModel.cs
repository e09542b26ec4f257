/*
 * Loads the views for the owner form's object type from the backend and turns them into list
 * items. It drops null and duplicate entries and may sort the items. It can also append a
 * generated favorites entry. Exporting an item gives a favorites mass-data context item for that
 * generated entry, or otherwise a view-content context item built from the fully loaded view
 * object. Favorite-state events from the favorizing handler refresh the item overlays. The
 * subscription is added in ApplyContext and removed in OnUnload. A separate command opens a radial
 * menu for a chosen item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.RadialMenu.DataSource;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class ViewsListViewModel : ViewsListViewModelBase
    {
        /// <summary>
        /// The comparer has no fields, so one static instance is shared by every list.
        /// </summary>
        private static readonly ViewsListItemComparer ItemComparer = new ViewsListItemComparer();

        private readonly IBackend _backend;
        private readonly IDefinitionRepository _definitionRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ICoreViewObjectFactory _coreViewObjectFactory;
        private readonly IImageProviders _imageProviders;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ILocalBackend _localBackend;
        private readonly ISettings _settings;
        private readonly IFavorizingHandler _favorizingHandler;

        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly IContextItemFactory _contextItemFactory;


        public ViewsListViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            ICommandDefinitionRepository commandDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory,
            IBackend backend,
            IDefinitionRepository definitionRepository,
            ICoreDataObjectFactory coreDataObjectFactory,
            ICoreViewObjectFactory coreViewObjectFactory,
            IImageProviders imageProviders,
            IDataObjectRepository dataObjectRepository,
            ILocalBackend localBackend,
            ISettings settings,
            IFavorizingHandler favorizingHandler,
            IRadialMenuViewModelFactory radialMenuViewModelFactory,
            IWindowManager windowManager,
            IContextItemFactory contextItemFactory
            ) : base(mainThreadDispatcher, commandDefinitionRepository, commandHandlerFactory)
        {
            _backend = backend;
            _definitionRepository = definitionRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _coreViewObjectFactory = coreViewObjectFactory;
            _imageProviders = imageProviders;
            _dataObjectRepository = dataObjectRepository;
            _localBackend = localBackend;
            _settings = settings;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _windowManager = windowManager;
            _contextItemFactory = contextItemFactory;
            _favorizingHandler = favorizingHandler;
        }


        /// <summary>
        /// The base context is applied before the favorites subscription is added; OnUnload removes
        /// the same handler, so the two calls must stay paired.
        /// </summary>
        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            RegisterToFavorizationChanges();
        }


        protected override async Task<IEnumerable<ViewsListItemViewModel>> LoadViewsAsync()
        {
            // The null-conditional chain turns a missing definition or view type into an empty
            // list instead of an exception.
            ObjectType viewType = Definition?.ObjectTypeViews?.Value;
            if (OwnerForm == null || viewType == null)
            {
                return Enumerable.Empty<ViewsListItemViewModel>();
            }

            // A BackendException gives an empty list here, so the favorites entry below can still
            // be added when the server call fails.
            IViewObjectList viewObjectList = await LoadBackendViewsAsync(viewType.Name);

            IEnumerable<ViewsListItemViewModel> viewItemViewModels =
                CreateViewItemViewModels(viewType, viewObjectList.Objects);

            // Unless server order is required, items are sorted with ItemComparer. OrderBy is
            // stable, so items that compare equal keep the server's order. For example, server
            // order "History" (history kind), "b", "A" becomes "A", "b", "History".
            if (!_definitionRepository.Configuration.KeepServerOrderOfViews)
            {
                viewItemViewModels = viewItemViewModels
                    .OrderBy(item => item, ItemComparer);
            }

            // The favorites entry is appended after sorting, so it always comes last whether or
            // not the list was sorted.
            if (TryCreateFavoriteItemViewModel(viewType, out ViewsListItemViewModel favoriteViewItemViewModel))
            {
                viewItemViewModels = viewItemViewModels.Concat(favoriteViewItemViewModel.Yield());
            }

            return viewItemViewModels;
        }


        /// <summary>
        /// Only BackendException is caught; any other exception from GetViewList reaches the
        /// caller.
        /// </summary>
        private async Task<IViewObjectList> LoadBackendViewsAsync(ObjectTypeName objectTypeName)
        {
            IViewObjectList viewObjectList;
            try
            {
                viewObjectList = await _backend.GetViewList(objectTypeName);
            }
            catch (BackendException)
            {
                viewObjectList = new ViewObjectList(Array.Empty<IViewObject>());
            }

            return viewObjectList;
        }


        private IEnumerable<ViewsListItemViewModel> CreateViewItemViewModels(
            ObjectType objectType, IEnumerable<IViewObject> viewObjects)
        {
            // Null view objects are skipped and entries sharing a GGUID are collapsed to one.
            // ToList materializes the items so the overlay update below and the caller work on the
            // same view model instances; a lazy query would build new ones on each enumeration.
            List<ViewsListItemViewModel> itemViewModels = viewObjects
                .Where(viewObject => viewObject != null)
                .DistinctBy(viewObject => viewObject.GGUID)
                .Select(viewObject => _coreViewObjectFactory.CreatePartial(viewObject, objectType))
                .Select(coreViewObject => new ViewsListItemViewModel(_imageProviders, coreViewObject))
                .ToList();

            // Overlays are set before any sorting; sorting only reorders these same instances.
            _favorizingHandler.UpdateListItemOverlays(itemViewModels);

            return itemViewModels;
        }


        /// <summary>
        /// The generated favorites entry has no server view to load, so it maps to a favorites
        /// context item. Real views go through the full view object.
        /// </summary>
        protected override async Task<IContextItem> CreateContextItemToExportAsync(ViewsListItemViewModel viewObject)
        {
            if (viewObject is FavoriteViewItemViewModel)
            {
                return CreateFavoriteContextItem(viewObject.Object.ObjectTypeDefinition);
            }

            return await CreateViewContentContextItemAsync(viewObject);
        }


        private IContextItem CreateFavoriteContextItem(IObjectTypeDefinition objectTypeDefinition)
        {
            // The mass-data definition takes the object type and reuses the type definition's
            // summary.
            DataObjectMassDataContextItemDefinition citemDefinition = new DataObjectMassDataContextItemDefinition(objectTypeDefinition.ObjectType)
            {
                Summary = objectTypeDefinition.Summary
            };

            FavoriteMassDataContextItem citem = new FavoriteMassDataContextItem(_coreDataObjectFactory, _localBackend,
                _dataObjectRepository, _definitionRepository.ObjectTypes, null);
            // Initialize is given the definition before the item is returned to the caller.
            citem.Initialize(citemDefinition);

            return citem;
        }


        private async Task<IContextItem> CreateViewContentContextItemAsync(ViewsListItemViewModel viewItem)
        {
            // List items hold only the partial object from CreatePartial, so the complete view
            // object is created asynchronously before the context item is built.
            ICoreViewObject viewObject = await _coreViewObjectFactory.CreateAsync(viewItem.Object);
            IContextItem citem = _contextItemFactory.CreateViewContentMassDataContextItem(viewObject);

            return citem;
        }


        private void RegisterToFavorizationChanges()
        {
            _favorizingHandler.ViewFavoriteChanged += OnItemFavorizationChanged;
        }


        private void UnregisterFromFavorizationChanges()
        {
            _favorizingHandler.ViewFavoriteChanged -= OnItemFavorizationChanged;
        }


        /// <summary>
        /// The overlays are refreshed only when a displayed view matches the changed object by both
        /// object type name and GGUID. Items without an Object are ignored. When a match is found,
        /// the overlays of all Views are updated, not just the matching item.
        /// </summary>
        private void OnItemFavorizationChanged(FavoriteStateChangedEventArgs<ICoreViewObject> favoriteChangeEvent)
        {
            if(Views.Any(view => view.Object != null 
                && view.Object.ObjectTypeName.Equals(favoriteChangeEvent.Object.ObjectTypeName)
                && view.Object.GGUID.Equals(favoriteChangeEvent.Object.GGUID)
                ))
            { 
                _favorizingHandler.UpdateListItemOverlays(Views);
            }
        }


        private bool TryCreateFavoriteItemViewModel(ObjectType objectType,
            out ViewsListItemViewModel itemViewModel)
        {
            // No favorites entry is produced when offline mode is off or the handler reports the
            // type as not favorizable; the out value is then null.
            if (!_settings.OfflineEnabled.Value || !_favorizingHandler.IsFavorizable(objectType))
            {
                itemViewModel = null;
                return false;
            }

            // The view object is built locally rather than fetched. Its name comes from the
            // localized favorites text and its kind marks it as a favorite list.
            ViewObject viewObject = new ViewObject(objectType.Name)
            {
                Fields =
                {
                    {FieldNames.ViewObject.ViewName, Base.Resource.Strings.Strings.FavoritesViewText},
                    {FieldNames.ViewObject.Viewkind, ViewKinds.FavoriteList}
                }
            };

            // The same partial creation path as server views is used, but it is wrapped in
            // FavoriteViewItemViewModel so export can tell it apart.
            ICoreViewObject coreViewObject = _coreViewObjectFactory.CreatePartial(viewObject, objectType);
            itemViewModel = new FavoriteViewItemViewModel(_imageProviders, coreViewObject);

            return true;
        }


        /// <summary>
        /// Each read of the property builds a new command instance.
        /// </summary>
        public IAsyncCommand OpenRadialMenuCommand
        {
            get { return new AsyncCommand<OpenRadialMenuForItemParameter>(OpenRadialMenuAsync); }
        }


        private async Task OpenRadialMenuAsync(OpenRadialMenuForItemParameter parameter)
        {
            // Nothing happens when the parameter is null or does not carry a
            // ViewsListItemViewModel.
            if (parameter != null && parameter.TryGetItem(out ViewsListItemViewModel view))
            {
                // The menu is fed from the item's partial view object and shown for the owner
                // form, with the item's icon.
                RadialMenuCoreViewObjectSource source =
                    new RadialMenuCoreViewObjectSource(view.Object);
                await _radialMenuViewModelFactory.ShowForDataSourceAsync(_windowManager, OwnerForm,
                    this, source, view.Icon, parameter);
            }
        }


        public override void OnUnload()
        {
            // The handler is removed before base unloading, so events stop reaching this instance
            // once it is unloaded.
            UnregisterFromFavorizationChanges();

            base.OnUnload();
        }


        private class ViewsListItemComparer : IComparer<ViewsListItemViewModel>
        {
            public int Compare(ViewsListItemViewModel left, ViewsListItemViewModel right)
            {
                // A null on either side compares as equal, so it keeps its relative position under
                // the stable sort.
                if (left == null || right == null)
                {
                    return 0;
                }

                // The type key puts regular views (key 0) before history views (key 1).
                int sortkeyComparison = Comparer<int>.Default.Compare(GetTypeSortKey(left), GetTypeSortKey(right));
                if (sortkeyComparison != 0)
                {
                    return sortkeyComparison;
                }

                // Views of the same group are ordered by caption using the current culture,
                // ignoring case, so "apple" and "Apple" compare equal.
                return StringComparer.CurrentCultureIgnoreCase.Compare(left.Caption, right.Caption);
            }


            private int GetTypeSortKey(ViewsListItemViewModel item)
            {
                // An item without an Object gets the regular key 0 and sorts among normal views.
                if (item.Object == null)
                {
                    return 0;
                }
                else if (string.Equals("history", item.Object.ViewKind, StringComparison.OrdinalIgnoreCase))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}

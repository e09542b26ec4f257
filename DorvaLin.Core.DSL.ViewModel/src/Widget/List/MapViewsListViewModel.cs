/*
 * Supplies the entries of a views list widget, choosing them by the map mode of its definition. In
 * view mode it fetches the map views from the backend and wraps each one as a list item. In
 * proximity mode it builds one local map view entry, and in any other mode the list is empty. On
 * export, only view mode yields a context item, built from the fully created view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class MapViewsListViewModel : ViewsListViewModelBase
    {
        private readonly IBackend _backend;
        private readonly ICoreViewObjectFactory _coreViewObjectFactory;
        private readonly IImageProviders _imageProviders;

        public MapViewsListViewModel(IMainThreadDispatcher mainThreadDispatcher, ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory,
            IBackend backend, ICoreViewObjectFactory coreViewObjectFactory, IImageProviders imageProviders)
            : base(mainThreadDispatcher, commandDefinitionRepository, commandHandlerFactory)
        {
            _backend = backend;
            _coreViewObjectFactory = coreViewObjectFactory;
            _imageProviders = imageProviders;
        }

        protected override async Task<IEnumerable<ViewsListItemViewModel>> LoadViewsAsync()
        {
            // A definition that is not an IMapViewsListDefinition gives null here and falls to the
            // default case, so the list is empty.
            switch ((Definition as IMapViewsListDefinition)?.MapMode)
            {
                case MapMode.VIEW:
                    return await LoadMapViewsAsync();

                case MapMode.PROXIMITY:
                    return CreateProximityView().Yield();

                default:
                    return Enumerable.Empty<ViewsListItemViewModel>();
            }
        }

        private async Task<IEnumerable<ViewsListItemViewModel>> LoadMapViewsAsync()
        {
            try
            {
                // A BackendException from this fetch yields an empty list, while other exceptions
                // propagate to the caller.
                var mapViews = await _backend.GetMapViewList();

                // The Select chain is lazy, so the factory and item constructors run when the
                // caller enumerates the result, after this try block has exited.
                return mapViews.Objects
                    .Select(view => _coreViewObjectFactory.CreatePartial(view, null))
                    .Select(view => new ViewsListItemViewModel(_imageProviders, view));
            }
            catch (BackendException)
            {
                return Enumerable.Empty<ViewsListItemViewModel>();
            }
        }

        private ViewsListItemViewModel CreateProximityView()
        {
            // The proximity entry is never fetched: it is an address-typed view object built here,
            // with the localized proximity caption as its name and the map view kind.
            var view = new ViewObject(ObjectTypeNames.Address);

            view.SetField(FieldNames.ViewObject.ViewName, Strings.ProximitySearchCaption);
            view.SetField(FieldNames.ViewObject.Viewid, "");
            view.SetField(FieldNames.ViewObject.Viewkind, ViewKinds.Map);
            var viewItemViewModel = _coreViewObjectFactory.CreatePartial(view, null);
            return new ViewsListItemViewModel(_imageProviders, viewItemViewModel);
        }

        protected override async Task<IContextItem> CreateContextItemToExportAsync(ViewsListItemViewModel viewItemViewModel)
        {
            // Proximity entries, like unknown modes, export nothing and return null.
            if ((Definition as IMapViewsListDefinition)?.MapMode != MapMode.VIEW)
                return null;

            // The list item holds only a partial object, so the full view is created here before
            // it is attached as the context item's source.
            var view = await _coreViewObjectFactory.CreateAsync(viewItemViewModel.Object);

            var viewObjectContextItem = new ViewObjectContextItem();
            var viewObjectContextItemDefinition = new ViewObjectContextItemDefinition();
            viewObjectContextItem.Initialize(viewObjectContextItemDefinition);
            viewObjectContextItem.SetSourceView(view);

            return viewObjectContextItem;
        }
    }
}

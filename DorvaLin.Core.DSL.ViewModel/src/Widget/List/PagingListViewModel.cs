/*
 * Extends the mass-data list so more data is loaded page by page as the user scrolls. Initialize
 * creates a paging scroll handler that tracks the current item count and raises BoundaryReached.
 * The handler starts a next-page load on the context item without awaiting it. Loads are ignored
 * until ApplyContext has finished, because before that the context item may not be set. Item icons
 * get a load delay so that fast scrolling does not start loads for every row at once. OnUnload
 * detaches the boundary handler and disposes the scroll handler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class PagingListViewModel : MassDataListViewModel
    {
        /// <summary>
        /// Set only after the base ApplyContext completes; boundary events before then load
        /// nothing.
        /// </summary>
        private bool _contextHasBeenApplied;
        /// <summary>
        /// Passed to the paging scroll handler together with the item count.
        /// </summary>
        private const int PAGING_ITEMS_THRESHOLD = 10;
        public const int DEFAULT_PAGE_SIZE = 50;

        private PagingScrollHandler _pagingScrollHandler;

        /// <summary>
        /// Reads the page size from a paging item, otherwise the data limit from a limited item,
        /// otherwise null. A paging item wins when an item implements both interfaces.
        /// </summary>
        protected int? ContextItemPageSize
        {
            get
            {
                if (ContextItem is IMassDataContextItemWithPaging massDataContextItemWithPaging)
                {
                    return massDataContextItemWithPaging.PageSize;
                }
                else if(ContextItem is IMassDataContextItemWithDataLimit massDataContextItemWithDataLimit)
                {
                    return massDataContextItemWithDataLimit.DataLimit;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Null values are ignored, so a null assignment never clears an existing page size
                // or limit.
                if (!value.HasValue)
                {
                    return;
                }

                if (ContextItem is IMassDataContextItemWithPaging massDataContextItemWithPaging)
                {
                    massDataContextItemWithPaging.PageSize = value.Value;
                }
                else if (ContextItem is IMassDataContextItemWithDataLimit massDataContextItemWithDataLimit)
                {
                    massDataContextItemWithDataLimit.DataLimit = value.Value;
                }
            }
        }

        public IScrollHandler ScrollHandler { get; protected set; }

        /// <summary>
        /// Applied to every created item icon that exists, delaying its image load by half a
        /// second.
        /// </summary>
        private readonly TimeSpan _imageLoadDelay = TimeSpan.FromMilliseconds(500);

        public PagingListViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            ICommandDefinitionRepository commandDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory,
            IImageProviders imageProviders,
            IFavorizingHandler favorizingHandler,
            IRadialMenuViewModelFactory radialMenuViewModelFactory,
            IWindowManager windowManager)
            : base(mainThreadDispatcher, commandDefinitionRepository, commandHandlerFactory, imageProviders, favorizingHandler, radialMenuViewModelFactory, windowManager)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // The item count is read through a delegate so the handler always sees the current
            // Items size rather than a copy.
            _pagingScrollHandler = new PagingScrollHandler(PAGING_ITEMS_THRESHOLD, () => Items.Count);
            _pagingScrollHandler.BoundaryReached += OnPageBoundaryReached;
            ScrollHandler = _pagingScrollHandler;
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            _contextHasBeenApplied = true;
        }

        protected override MassDataListItemViewModel CreateItemViewModel(ICoreDataObject coreDataObject)
        {
            var listItemViewModel = base.CreateItemViewModel(coreDataObject);

            if (listItemViewModel.Icon != null)
            {
                listItemViewModel.Icon.Delay = _imageLoadDelay;
            }

            return listItemViewModel;
        }

        /// <summary>
        /// The load is started without awaiting, so the event handler returns at once.
        /// </summary>
        private void OnPageBoundaryReached(object sender, EventArgs eventArgs) => LoadNextPageAsync().Forget();

        private async Task LoadNextPageAsync()
        {
            // Items without paging support have nothing more to load, so the boundary is ignored
            // for them.
            if (_contextHasBeenApplied && 
                ContextItem is IMassDataContextItemWithPaging massDataContextItemWithPaging)
            {
                await massDataContextItemWithPaging.LoadNextPageAsync();
            }
        }

        public override void OnUnload()
        {
            if (_pagingScrollHandler != null)
            {
                _pagingScrollHandler.BoundaryReached -= OnPageBoundaryReached;
            }

            // Disposes whatever handler ScrollHandler now holds, which a subclass may have
            // replaced through the protected setter.
            ScrollHandler?.Dispose();

            base.OnUnload();
        }
    }
}

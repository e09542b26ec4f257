using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Map{
    /// <summary>
    /// List view for the records shown from the map; apart from the item type it keeps the base
    /// list behaviour and passes every dependency unchanged to the base class.
    /// </summary>
    public class MapListViewModel : ListViewModel {
        #region constructor

        /// <summary>Initializes a new instance of the <see cref="MapListViewModel" /> class.</summary>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        /// <param name="commandDefinitionRepository">The command definition repository.</param>
        /// <param name="commandHandlerFactory">The command handler factory.</param>
        /// <param name="imageProviders">The image providers.</param>
        /// <param name="favorizingHandler">The favorizing handler.</param>
        /// <param name="radialMenuViewModelFactory">The radial menu view model factory.</param>
        /// <param name="windowManager">The window manager.</param>
        [UsedImplicitly]
        public MapListViewModel(IMainThreadDispatcher mainThreadDispatcher, ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory,
            IImageProviders imageProviders, IFavorizingHandler favorizingHandler, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager)
            : base(mainThreadDispatcher, commandDefinitionRepository, commandHandlerFactory, imageProviders, favorizingHandler, radialMenuViewModelFactory, windowManager) {
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Each row is created as a MapListItemViewModel rather than the base list item, using the
        /// context item's summary configuration and the shared image providers, so map list entries
        /// get their own item presentation.
        /// </summary>
        protected override MassDataListItemViewModel CreateItemViewModel(ICoreDataObject coreDataObject) {
            return new MapListItemViewModel(coreDataObject, ContextItem.SummaryConfiguration, ImageProviders);
        }

        #endregion
    }
}

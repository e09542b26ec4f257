/*
 * List view model that turns each data object of its source into a parent list item. Each item's
 * command reports its object through SelectedDataObjectChanged, so an owner can react when the
 * user picks a parent.
 */
using System;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
    /// <summary>
    /// Displays all entries of a data source to select a parent from a list.
    /// </summary>
    /// <remarks>
    /// This list is defined as content in an <see cref="IPrimaryLinkedParentsListDefinition"/>,
    /// not in a main tag as normal list.
    /// </remarks>
    public class ParentsSelectorListViewModel : ListViewModel
    {
        /// <summary>
        /// Raised with the chosen data object as the argument; the sender argument is always null.
        /// </summary>
        public event EventHandler<ICoreDataObject> SelectedDataObjectChanged;

        public ParentsSelectorListViewModel(IMainThreadDispatcher mainThreadDispatcher, ICommandDefinitionRepository commandDefinitionRepository, 
            ICommandHandlerFactory commandHandlerFactory, IImageLoaderProvider imageLoaderProvider, IFavorizingHandler favorizingHandler, 
            IRadialMenuViewModelFactory radialMenuViewModel, IWindowManager windowManager, MassDataListItemIsFavoriteUpdater listItemIsFavoriteUpdater) 
            : base(mainThreadDispatcher, commandDefinitionRepository, commandHandlerFactory, imageLoaderProvider, favorizingHandler, radialMenuViewModel, windowManager, listItemIsFavoriteUpdater)
        {
        }

        protected override MassDataListItemViewModel CreateItemViewModel(ICoreDataObject coreDataObject)
        {
            // Each item gets the context item's list summary and a command bound to Selected, so
            // activating any item raises the selection event with that item's data object.
            return new ParentMassDataListItemViewModel(coreDataObject, ContextItem.ListSummary,
                new SimpleCommand<ICoreDataObject>(Selected),
                ImageLoaderProvider);
        }

        private void Selected(ICoreDataObject coreDataObject)
        {
            // Nothing happens when no handler is subscribed.
            SelectedDataObjectChanged?.Invoke(null, coreDataObject);
        }
    }
}

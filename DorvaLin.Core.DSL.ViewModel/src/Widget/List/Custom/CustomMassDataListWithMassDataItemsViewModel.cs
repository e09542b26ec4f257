/*
 * A generic base view model for mass-data lists whose rows are MassDataListItemViewModel
 * instances. It turns core data objects into row view models, and it refreshes their favorite
 * overlays whenever the favorizing handler reports a change to an object the list shows. When a
 * row is tapped, the row's own command runs if it has one. Otherwise the object is selected in the
 * context item, and the entry action then navigates through an intent or runs a command. The
 * favorite subscription made in the constructor is removed in OnUnload, which also unloads every
 * row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List.Custom
{
    public abstract class CustomMassDataListWithMassDataItemsViewModel<T>
                                : CustomMassDataListViewModel<T, MassDataListItemViewModel>,
                                    IMassDataListViewModel
        where T : IListBaseDefinition, ICaptionedItemDefinition
    {
        private readonly IImageProviders _imageProviders;
        private readonly IFavorizingHandler _favorizingHandler;
        protected readonly IWindowManager _windowManager;
        protected readonly ICommandHandlerFactory CommandHandlerFactory;
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        /// <summary>
        /// Guards OnItemSelected: when TryLock yields false, another selection is still running and
        /// the new one is dropped instead of waiting.
        /// </summary>
        private readonly VelreRa.Util.AsyncLock _itemSelectedLock = new VelreRa.Util.AsyncLock();
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;

        /// <summary>
        /// Always null, so no section-selection command is offered by this list.
        /// </summary>
        public System.Windows.Input.ICommand SelectSectionCommand
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Determines whether the current selection state has to be kept or could be removed
        /// </summary>
        public bool KeepSelectionHighlighted
        {
            get
            {
                return false;
            }
        }

        public override ObservableCollection<MassDataListItemViewModel> Items
        {
            get
            {
                return base.Items;
            }

            // OnBeforeSetItems sees the incoming collection while Items still holds the old one;
            // visibility is recomputed in OnAfterSetItems before the change notification is
            // raised.
            internal set
            {
                // ObservableCollection has no == overload, so this compares references:
                // reassigning the same instance runs no hooks and raises no notification.
                if (Items == value)
                {
                    return;
                }

                OnBeforeSetItems(value);

                base.Items = value;

                OnAfterSetItems();

                OnPropertyChanged(nameof(Items));
            }
        }

        public ActionProperty EntryAction { get; set; }

        /// <summary>
        /// A new command is built on every read; every instance routes to OnItemSelected, and the
        /// shared lock there still serializes them.
        /// </summary>
        public IAsyncCommand ItemSelected =>
            new AsyncCommand<MassDataListItemViewModel>(OnItemSelected) { RepeatedExecutionDelayMSecs = 200 };

        public virtual MassDataMessage Message => null;

        protected CustomMassDataListWithMassDataItemsViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            IDataObjectRepository dataObjectRepository,
            IImageProviders imageProviders,
            IFavorizingHandler favorizingHandler,
            ICommandDefinitionRepository commandDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory,
            IRadialMenuViewModelFactory radialMenuViewModelFactory, 
            IWindowManager windowManager)
            : base(mainThreadDispatcher, dataObjectRepository)
        {
            _imageProviders = imageProviders;
            _favorizingHandler = favorizingHandler;
            _commandDefinitionRepository = commandDefinitionRepository;
            CommandHandlerFactory = commandHandlerFactory;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _windowManager = windowManager;

            // Unsubscribed in OnUnload; without that, the handler would keep this list alive and
            // keep updating its rows.
            favorizingHandler.DataObjectFavoriteChanged += OnItemFavorizationChanged;
        }

        private void OnItemFavorizationChanged(FavoriteStateChangedEventArgs<ICoreDataObject> favoriteChangeEvent)
        {
            // Rows without an object are skipped; if any row matches the changed object, overlays
            // are refreshed for all rows, not just the matching one.
            if (Items != null && Items.Any(item => item.Object != null && item.Object.IsEquivalentTo(favoriteChangeEvent.Object)))
            {
                _favorizingHandler.UpdateListItemOverlays(Items);
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Must run before any selection, or DefaultOnItemSelected sees a null EntryAction and
            // does nothing.
            EntryAction = Definition.EntryAction;
        }

        protected virtual void OnBeforeSetItems(ObservableCollection<MassDataListItemViewModel> value)
        {
        }

        protected virtual void OnAfterSetItems()
        {
            // Visibility depends on the current items, so it is recomputed after each new
            // collection is assigned.
            Visibility = GetVisibleState();
        }

        protected virtual async Task OnItemSelected(MassDataListItemViewModel itemViewModel)
        {
            if (!await _itemSelectedLock.TryLock())
            {
                return;
            }

            try
            {
                // A row's custom command runs synchronously with the row's object and replaces the
                // entry action entirely.
                if (itemViewModel.CustomCommand != null)
                {
                    itemViewModel.CustomCommand.Execute(itemViewModel.Object);
                }
                else
                {
                    await DefaultOnItemSelected(itemViewModel);
                }
            }
            finally
            {
                // In finally so that an exception from the command or entry action still frees the
                // lock for later taps.
                _itemSelectedLock.Release();
            }
        }

        private async Task DefaultOnItemSelected(MassDataListItemViewModel itemViewModel)
        {
            if (EntryAction != null)
            {
                // Awaited first so that the context item holds the tapped object before navigation
                // or the command reads it.
                await CustomMassDataContextItem.SelectDataObjectAsync(itemViewModel.Object);

                // Entry actions of any other type do nothing beyond the selection above.
                if (EntryAction is IntentProperty)
                {
                    ExecuteIntent((IntentProperty)EntryAction);
                }
                else if (EntryAction is CommandProperty)
                {
                    await ExecuteCommand((CommandProperty)EntryAction);
                }
            }
        }

        private void ExecuteIntent(IntentProperty intentProperty)
        {
            OwnerForm.Navigate(intentProperty, CustomMassDataContextItem);
        }

        /// <summary>
        /// Returns at once on null. Any DefinitionNotFoundException from the lookup or from
        /// execution is swallowed; other exceptions reach OnItemSelected.
        /// </summary>
        private async Task ExecuteCommand(CommandProperty commandProperty)
        {
            if (commandProperty == null)
            {
                return;
            }

            try
            {
                //If nothing is selected, there will be no command definition -> this is not a bug because it's possible to select the edit tile of the UserItemViews and open a user list without an existing selection.
                var commandDefinition = _commandDefinitionRepository.GetCommandDefinition(commandProperty);

                // The execution context carries both the owning form and this list, so the handler
                // can act on the current selection.
                await ExecuteWithProgressAsync(() => CommandHandlerFactory.ExecuteOnceAsync(commandDefinition, new FormCommandExecutionContext(OwnerForm, this)));
            }
            catch(DefinitionNotFoundException)
            {
            }
        }

        public IAsyncCommand OpenRadialMenuCommand =>
            new AsyncCommand<OpenRadialMenuForItemParameter>(OpenRadialMenuAsync);

        private async Task OpenRadialMenuAsync(OpenRadialMenuForItemParameter parameter)
        {
            // A null parameter, or one that yields no row, leaves the menu closed.
            if (parameter != null && parameter.TryGetItem(out MassDataListItemViewModel itemViewModel))
            {
                await _radialMenuViewModelFactory.ShowForMassDataListItemAsync(_windowManager, OwnerForm, this, itemViewModel, parameter);
            }
        }

        protected override IEnumerable<MassDataListItemViewModel> CreateItemViewModels(IEnumerable<ICoreDataObject> coreDataObjects)
        {
            // ToList materializes the rows once, so the overlays set below stay on the same
            // instances that are returned; a lazy Select would create fresh, overlay-less rows on
            // each enumeration.
            var itemViewModels = coreDataObjects.Select(CreateItemViewModel).ToList();

            _favorizingHandler.UpdateListItemOverlays(itemViewModels);

            return itemViewModels;
        }

        protected virtual MassDataListItemViewModel CreateItemViewModel(ICoreDataObject coreDataObject)
        {
            return new MassDataListItemViewModel(
                coreDataObject,
                CustomMassDataContextItem.SummaryConfiguration,
                _imageProviders,
                OwnerForm?.PopupStyle == null);
        }

        public override void OnUnload()
        {
            // Rows are unloaded first, then the favorite handler is detached, and base cleanup
            // runs last.
            UnloadItems();

            _favorizingHandler.DataObjectFavoriteChanged -= OnItemFavorizationChanged;

            base.OnUnload();
        }

        private void UnloadItems()
        {
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    item.OnUnload();
                }
            }
        }
    }
}

/*
 * Shows the mass data of the form's context item as a list of item view models, and runs the
 * configured entry action when an item is picked. ApplyContext runs a load hook, builds items from
 * ContextItem.MassData, drops no-access records and swaps the new collection in on the main
 * thread. It then subscribes to MassDataChanged so each later change repeats that rebuild.
 * Favorite changes refresh the item overlays, and OnUnload removes both event subscriptions and
 * unloads the current items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget.List;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class MassDataListViewModel : MassDataViewerViewModel, IMassDataListViewModel
    {
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        protected readonly ICommandHandlerFactory CommandHandlerFactory;
        protected readonly IImageProviders ImageProviders;
        private readonly IFavorizingHandler _favorizingHandler;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly IWindowManager _windowManager;

        /// <summary>
        /// Shared by every AsyncCommand that ItemSelected creates, so a selection made while
        /// another is still running is dropped rather than queued.
        /// </summary>
        private readonly AsyncLock _itemSelectedLock = new AsyncLock();

        public ObservableCollection<MassDataListItemViewModel> Items
        {
            get { return _items; }
            // Does not unload the previous items; RefreshItemsFromContext unloads them just before
            // assigning, on the same dispatcher call.
            set
            {
                _items = value;
                OnAfterSetItems();
                OnPropertyChanged(nameof(Items));
            }
        }

        private ObservableCollection<MassDataListItemViewModel> _items = new ObservableCollection<MassDataListItemViewModel>();

        public ActionProperty EntryAction { get; set; }

        /// <summary>
        /// True when picking an item leaves the user on this list: no entry action, a command, or
        /// the None intent. Any other intent navigates away.
        /// </summary>
        public virtual bool KeepSelectionHighlighted
        {
            get { return GetKeepSelectionHighlighted(); }
        }

        public IAsyncCommand ItemSelected
        {
            // Each read builds a new command with RepeatedExecutionDelayMSecs set to 200; the
            // repeat guard comes from _itemSelectedLock, not from the instance.
            get { return new AsyncCommand<MassDataListItemViewModel>(OnItemSelected) {RepeatedExecutionDelayMSecs = 200}; }
        }

        public MassDataListInteractionCommands InteractionCommands
        {
            get { return new MassDataListInteractionCommands(ItemSelected, OpenRadialMenuCommand); }
        } 

        public MassDataListViewModel(IMainThreadDispatcher mainThreadDispatcher, ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory, IImageProviders imageProviders, IFavorizingHandler favorizingHandler, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager) : base(mainThreadDispatcher, commandHandlerFactory)
        {
            CommandHandlerFactory = commandHandlerFactory;
            _favorizingHandler = favorizingHandler;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _windowManager = windowManager;

            _commandDefinitionRepository = commandDefinitionRepository;
            ImageProviders = imageProviders;

            // The handler keeps this view model referenced until OnUnload detaches it.
            _favorizingHandler.DataObjectFavoriteChanged += OnItemFavorizationChanged;
        }

        public override void Initialize()
        {
            base.Initialize();

            // A list definition wins and returns early; the table definition is checked only
            // otherwise. If neither matches, EntryAction keeps its current value.
            var listDefinition = Definition as IListBaseDefinition;
            if (listDefinition != null)
            {
                EntryAction = listDefinition.EntryAction;
                return;
            }

            var tableDefinition = Definition as ITableDefinition;
            if (tableDefinition != null)
            {
                EntryAction = tableDefinition.EntryAction;
            }
        }

        private void OnItemFavorizationChanged(FavoriteStateChangedEventArgs<ICoreDataObject> favoriteChangeEvent)
        {
            // Items with a null Object are skipped; when any item matches the changed object, the
            // overlays of the whole list are recomputed.
            if (Items.Any(item => item.Object != null && item.Object.IsEquivalentTo(favoriteChangeEvent.Object)))
            {
                _favorizingHandler.UpdateListItemOverlays(Items);
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            if (ContextItem != null)
            {
                var massContextItemWithLinkedData = ContextItem as IMassDataContextItemWithLinkedData;
                // Only an unset value is switched to true, so an explicit false on the context
                // item is kept.
                if (massContextItemWithLinkedData != null && !massContextItemWithLinkedData.NeedsLinkAttributes.HasValue)
                {
                    massContextItemWithLinkedData.NeedsLinkAttributes = true;
                }
                // The subclass load hook runs before the items are built, and MassDataChanged is
                // subscribed only after the first build.
                await LoadAfterApplyingContextAsync();
                RefreshItemsFromContext();

                ContextItem.MassDataChanged += OnMassDataChanged;
            }
        }

        protected void OnMassDataChanged(IMassDataContextItem sender, MassDataChangedEventArgs eventArgs)
        {
            RefreshItemsFromContext();
        }

        protected virtual Task LoadAfterApplyingContextAsync()
        {
            return Task.FromResult(true);
        }

        protected void RefreshItemsFromContext()
        {
            // A context item without mass data gives an empty list instead of keeping the old
            // items.
            var items = ContextItem.MassData != null ? CreateListItems(ContextItem.MassData.Objects) : new ObservableCollection<MassDataListItemViewModel>();

            // Filtering runs on the calling thread while the collection is not yet bound, so the
            // removals reach no view.
            OnBeforeSetItems(items);
            // Unloading the old items and assigning the new ones happen in one main-thread call,
            // so the view never sees unloaded items.
            MainThreadDispatcher.Invoke(() =>
            {
                UnloadItems();
                Items = items;
            });
        }

        private ObservableCollection<MassDataListItemViewModel> CreateListItems(IEnumerable<ICoreDataObject> coreDataObjects)
        {
            var massDataListItemViewModels = new ObservableCollection<MassDataListItemViewModel>(coreDataObjects.Select(CreateItemViewModel));
            // Overlays are set on every created item, including ones OnBeforeSetItems later
            // removes.
            _favorizingHandler.UpdateListItemOverlays(massDataListItemViewModels);
            return massDataListItemViewModels;
        }

        protected virtual MassDataListItemViewModel CreateItemViewModel(ICoreDataObject coreDataObject)
        {
            // The last argument is true when there is no owner form or its PopupStyle is null.
            return new MassDataListItemViewModel(coreDataObject, ContextItem.SummaryConfiguration, ImageProviders, OwnerForm?.PopupStyle == null);
        }

        protected virtual void OnBeforeSetItems(ObservableCollection<MassDataListItemViewModel> itemViewModels)
        {
            FilterOutNoAccessRecords(itemViewModels);
        }

        private void FilterOutNoAccessRecords(ObservableCollection<MassDataListItemViewModel> itemViewModels)
        {
            // The index advances only when an item is kept. Example: [A no-access, B no-access, C]
            // removes at 0 twice, then i becomes 1 and the loop ends with [C].
            for (var i = 0; i < itemViewModels.Count;)
            {
                var item = itemViewModels[i];
                if (item.IsNoAccessRecord)
                {
                    itemViewModels.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        protected virtual void OnAfterSetItems()
        {
        }

        protected virtual async Task OnItemSelected(MassDataListItemViewModel itemViewModel)
        {
            // When the lock is already held, the call returns at once without doing anything;
            // Release runs only after a successful TryLock.
            if (await _itemSelectedLock.TryLock())
            {
                try
                {
                    if (itemViewModel.CustomCommand != null)
                    {
                        // A custom command skips selecting the object in the context and the entry
                        // action; it is not awaited.
                        itemViewModel.CustomCommand.Execute(itemViewModel.Object);
                        return;
                    }
                    
                    await DefaultOnItemSelected(itemViewModel);
                }
                finally
                {
                    _itemSelectedLock.Release();
                }                
            }
        }

        private async Task DefaultOnItemSelected(MassDataListItemViewModel itemViewModel)
        {
            // Selection is awaited first so the intent or command sees the picked object; entry
            // actions that are neither intents nor commands do nothing.
            await ContextItem.SelectDataObjectAsync(itemViewModel.Object);

            if (EntryAction != null)
            {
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
            // The "None" intent (a record selection's lists) only selects the record, as GetKeepSelectionHighlighted
            // expects; it has no navigation target.
            if (intentProperty.Id == DefaultDefinitionIds.Intents.None)
                return;

            // Navigation passes the context item that now holds the selected object.
            OwnerForm.Navigate(intentProperty, ContextItem);
        }

        private async Task ExecuteCommand(CommandProperty commandProperty)
        {
            if (commandProperty != null)
            {
                try
                {
                    var commandDefinition = _commandDefinitionRepository.GetCommandDefinition(commandProperty);
                    // The command runs once inside the progress wrapper with a context bound to
                    // the owner form and this view model. A DefinitionNotFoundException from the
                    // lookup or the execution is swallowed, so nothing visible happens.
                    await ExecuteWithProgressAsync(async () =>
                    {
                        await
                            CommandHandlerFactory.ExecuteOnceAsync(commandDefinition, new FormCommandExecutionContext(OwnerForm, this));
                    });
                }
                catch (DefinitionNotFoundException)
                {
                    // do nothing
                }                
            }
        }

        private bool GetKeepSelectionHighlighted()
        {
            // && binds tighter than ||, so the last clause reads as: an intent whose Id is exactly
            // that string.
            return EntryAction == null || EntryAction is CommandProperty || EntryAction is IntentProperty && ((IntentProperty) EntryAction).Id == "smartdesign.base.None";
        }

        private void UnloadItems()
        {
            // The Items setter accepts null, so the current collection may be missing.
            if (_items == null)
                return;

            foreach (var item in _items)
            {
                item.OnUnload();
            }
        }

        public IAsyncCommand OpenRadialMenuCommand
        {
            get { return new AsyncCommand<OpenRadialMenuForItemParameter>(OpenRadialMenuAsync); }
        }

        private async Task OpenRadialMenuAsync(OpenRadialMenuForItemParameter parameter)
        {
            MassDataListItemViewModel item;
            // A null parameter or one that yields no item opens no menu.
            if (parameter != null && parameter.TryGetItem(out item))
            {
                await _radialMenuViewModelFactory.ShowForMassDataListItemAsync(_windowManager, OwnerForm, this, item, parameter);
            }
        }

        public override void OnUnload()
        {
            if (ContextItem != null)
            {
                // Detached first so a late data change cannot rebuild items while they are being
                // unloaded.
                ContextItem.MassDataChanged -= OnMassDataChanged;
            }
            UnloadItems();
            _favorizingHandler.DataObjectFavoriteChanged -= OnItemFavorizationChanged;
            base.OnUnload();
        }
    }
}

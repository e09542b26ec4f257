/*
 * Combines a map child widget and a contacts list child widget into one composite view and decides
 * when the list is shown beside the map. The constructor subscribes to the map view model's events
 * and to the list's selection event, and OnUnload removes the same handlers. Initialize adds both
 * children and binds the list to the "mapRecords" context entry. ApplyContext fills that entry
 * with a new address mass-data item and also hands the item to the map, so both children share one
 * record source. On small displays, popups, proximity search and list selections hide the list,
 * and a toggle made with the button is remembered across display class changes.
 */
using VelreRa.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Definition.Map;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Map
{
    public class MapWithContactsListViewModel : CompositeWidgetViewModel<IMapDefinition>
    {
        public string Caption => Strings.MapContactsListCaption;
        /// <summary>
        /// Reads the count from the map view model on each get, and OnContactsListFilteredChanged
        /// raises this property's change.
        /// </summary>
        public string TotalNumberOfContactsLabel => $"{Strings.MapContactsListTotalNumberLabel} {_mapViewModel.NumberOfContactsInList}";
        public string ResetSelectionButtonLabel => Strings.MapContactsListResetSelectionButtonLabel;
        /// <summary>
        /// Yields false when no map view model was supplied.
        /// </summary>
        public bool ResetSelectionButtonVisibility => _mapViewModel?.IsContactsListFiltered ?? false;
        /// <summary>
        /// Each read of these command properties builds a new command instance.
        /// </summary>
        public ICommand ResetSelectionClickCommand => new AsyncCommand(() => _mapViewModel?.ClearFilter());
        public ICommand ResizeCommand => new SimpleCommand<double>(Resize);
        public ICommand ShowHideListCommand => new SimpleCommand(ShowHideList);
        public ICommand NavigateToTableViewCommand => new SimpleCommand(NavigateToTableView);

        private readonly MapViewModel _mapViewModel;
        private readonly ListViewModel _listViewModel;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IWindowManager _windowManager;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IContextFactory _contextFactory;
        private readonly IContextItemFactory _contextItemFactory;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        /// <summary>
        /// Null until ShowHideListCommand is used. After that it is true when the toggle hid the
        /// list and false when it showed it, and OnDisplayClassChanged then follows this choice
        /// instead of the display class.
        /// </summary>
        private bool? _listHiddenWithButton;

        /// <summary>
        /// Without a window manager the lifted comparison against a null display class yields
        /// false, so a missing manager counts as a small display.
        /// </summary>
        private bool IsOnLargerThanSmallDisplayClass => _windowManager?.CurrentDisplayClass > DisplayClass.Small;
        private bool IsOnSmallDisplayClass => !IsOnLargerThanSmallDisplayClass;

        private bool _listVisible;

        public bool ListVisible
        {
            get { return _listVisible; }
            set
            {
                _listVisible = value;
                // The map is told on every assignment, even when the value is unchanged, and its
                // returned task is handed to Forget rather than awaited.
                _mapViewModel.ListVisibilityChanged(value).Forget();
                OnPropertyChanged(nameof(ListVisible) );
            }
        }

        /// <summary>
        /// Holds the last popup state reported by the map; OnDisplayClassChanged uses it to keep a
        /// manually shown list hidden on small displays while a popup is open.
        /// </summary>
        private bool IsPopupOpened { get; set; }

        private double _listWidth;

        public double ListWidth
        {
            get { return _listWidth; }
            set
            {
                _listWidth = value;
                OnPropertyChanged(nameof(ListWidth));
            }
        }

        private void OnContactsListFilteredChanged(object sender, EventArgs e)
        {
            // Both change notifications go through the main thread dispatcher instead of running
            // on the thread that raised the event.
            _mainThreadDispatcher.Invoke(
                () =>
                {
                    OnPropertyChanged(nameof(ResetSelectionButtonVisibility));
                    OnPropertyChanged(nameof(TotalNumberOfContactsLabel));
                });
        }

        private void OnPopupStateChanged(object sender, MapPopupStateEventArgs args)
        {
            IsPopupOpened = args.Opened;
            HandleListContactListVisibility(IsPopupOpened);
        }

        private void OnProximitySearchEnabled(object sender, bool proximitySearchEnabled)
        {
            HandleListContactListVisibility(proximitySearchEnabled);
        }

        private void OnProximitySearchDialogVisibilityChanged(object sender, bool proximitySearchPopupShown)
        {
            HandleListContactListVisibility(proximitySearchPopupShown);
        }

        /// <summary>
        /// This only ever hides the list. A false argument or a larger display leaves visibility
        /// unchanged, so closing a popup or a proximity dialog does not bring the list back.
        /// </summary>
        private void HandleListContactListVisibility(bool canBeSpaceConsuming)
        {
            if (canBeSpaceConsuming && IsOnSmallDisplayClass)
                ListVisible = false;
        }

        private void ListSelectionChanged(object sender, MassDataListItemViewModel itemViewModel)
        {
            // Selecting the record on the map is handed to the cross dispatcher's
            // ExecuteAndForget, so the list can hide on small displays without waiting for it.
            _crossDispatcher.ExecuteAndForget(() => _mapViewModel.SelectRecord(itemViewModel));

            if (IsOnSmallDisplayClass)
                ListVisible = false;
        }

        private void ShowHideList()
        {
            ListVisible = !ListVisible;
            // The flag records the state after the toggle: hiding the list sets it true, and
            // showing it sets it false.
            _listHiddenWithButton = !ListVisible;
        }

        private void Resize(double width)
        {
            // The list gets the width left after reserving the map's minimum width, capped at the
            // list maximum. For example, with a maximum of 400 and a map minimum of 300, a width
            // of 1000 gives 400 and a width of 500 gives 200.
            ListWidth = Math.Min(Dimensions.MapWithContactListListMaximumWidth, width - Dimensions.MapWithContactListMapMinimumWidth);
        }

        public MapWithContactsListViewModel(MapViewModel mapViewModel,
                                            MapListViewModel listViewModel,
                                            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                            IWindowManager windowManager,
                                            ICrossDispatcher crossDispatcher,
                                            IContextFactory contextFactory,
                                            IContextItemFactory contextItemFactory,
                                            IMainThreadDispatcher mainThreadDispatcher)
        {
            _mapViewModel = mapViewModel;
            _listViewModel = listViewModel;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _windowManager = windowManager;
            _crossDispatcher = crossDispatcher;
            _contextFactory = contextFactory;
            _contextItemFactory = contextItemFactory;
            _mainThreadDispatcher = mainThreadDispatcher;

            // Either child may be null; the subscriptions for a missing child are skipped here,
            // and OnUnload makes the same checks.
            RegisterForMapViewModelEvents(mapViewModel);

            if (_listViewModel != null)
                _listViewModel.SelectionChanged += ListSelectionChanged;
        }

        private void RegisterForMapViewModelEvents(MapViewModel mapViewModel)
        {
            if (mapViewModel != null)
            {
                mapViewModel.ContactsListFilteredChanged += OnContactsListFilteredChanged;
                mapViewModel.PopupOpened += OnPopupOpened;
                mapViewModel.OnPopupStateChanged += OnPopupStateChanged;
                mapViewModel.MarkerTapped += OnMarkerTapped;
                mapViewModel.ProximitySearchDialogVisibilityChanged += OnProximitySearchDialogVisibilityChanged;
                mapViewModel.ProximitySearchEnabled += OnProximitySearchEnabled;
            }
        }

        private void OnPopupOpened(object sender, EventArgs e)
        {
            ListVisible = false;
        }

        private void OnMarkerTapped(object sender, MapMarkerTappedEventArgs e)
        {
            // The list opens only when the tap event reports a count above one and a selected
            // state; every other tap leaves visibility unchanged.
            if (e.Count > 1 && e.Selected)
                ListVisible = true;
        }

        public override void Initialize()
        {
            base.Initialize();

            // The map child reuses this widget's own definition, while the list gets the
            // definition built below.
            AddChildWidget(_mapViewModel, Definition, OwnerForm);

            // The list reads the "mapRecords" entry, which is the key ApplyContext fills with the
            // address item; EntryAction is left null.
            var listDefinition = new ListDefinition()
                                 {
                                     DataSource = new MassDataContextItemProperty("mapRecords"),
                                     EntryAction = null
                                 };

            AddChildWidget(_listViewModel, listDefinition, OwnerForm);

            // The list starts visible only on displays above the small class.
            ListVisible = IsOnLargerThanSmallDisplayClass;
        }

        public override async Task ApplyContext(IContext context)
        {
            // If the address object type is not found, nothing is applied and base.ApplyContext is
            // not called.
            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out var addressTableDefinition))
            {
                var contextItem = _contextItemFactory.CreateCustomMassDataContextItem(addressTableDefinition, null, null, null);
                var contextEntries = new List<ContextEntry>();

                // Only the incoming primary view-content item is carried over, flagged true, and
                // every other entry of the incoming context is dropped.
                if (context.TryGetPrimary(out ViewContentMassDataContextItem viewContentItem))
                    contextEntries.Add(new ContextEntry("viewContents", viewContentItem, true));

                contextEntries.Add(new ContextEntry("mapRecords", contextItem));

                var trimmedContext = _contextFactory.CreateContext(contextEntries);

                // The map keeps the same item the list is bound to, and NavigateToTableView later
                // passes that item on.
                _mapViewModel.ListContextItem = contextItem;

                await base.ApplyContext(trimmedContext);
            }
        }

        public override void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass)
        {
            // A list hidden with the button stays hidden on every display class. A list shown with
            // the button stays shown unless a popup is open on a small display.
            if (_listHiddenWithButton.HasValue)
            {
                ListVisible = !_listHiddenWithButton.Value && (!IsPopupOpened || !IsOnSmallDisplayClass);
            }
            else
            {
                ListVisible = IsOnLargerThanSmallDisplayClass;
            }

            base.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
        }

        private void NavigateToTableView()
        {
            var intentProperty = new IntentProperty("garritor.base.ShowTable");
            // This passes the item the list is bound to, which ApplyContext set on the map.
            OwnerForm.Navigate(intentProperty, _mapViewModel.ListContextItem);
        }

        public override void OnUnload()
        {
            base.OnUnload();
            // These are exactly the handlers added in the constructor and in
            // RegisterForMapViewModelEvents, with the same null checks.
            if (_mapViewModel != null)
            {
                _mapViewModel.ContactsListFilteredChanged -= OnContactsListFilteredChanged;
                _mapViewModel.PopupOpened -= OnPopupOpened;
                _mapViewModel.OnPopupStateChanged -= OnPopupStateChanged;
                _mapViewModel.MarkerTapped -= OnMarkerTapped;
                _mapViewModel.ProximitySearchDialogVisibilityChanged -= OnProximitySearchDialogVisibilityChanged;
                _mapViewModel.ProximitySearchEnabled -= OnProximitySearchEnabled;
            }

            if (_listViewModel != null)
                _listViewModel.SelectionChanged -= ListSelectionChanged;
        }
    }
}

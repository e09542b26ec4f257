/*
 * Shows a paged mass-data list as a table that switches between a column layout and a summary
 * layout, based on measured width or an explicit override, and adds search and tap-to-sort on top
 * of the base paging list. Loading runs in this order: base initialization, then search setup
 * (only when the table is the form's root widget), then context application, which subscribes to
 * ordering events. After that, columns are reset and the context item is initialized and loaded.
 * Width reports then drive `UpdateDisplayMode`, which rebuilds the columns and the ordering
 * indicators together. `OnUnload` removes the event handlers added in `ApplyContext` and unloads
 * the search field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.SearchField;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Search;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField;
using SearchFieldViewModel = DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField.SearchFieldViewModel;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.List.Scrolling;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableViewModel :
        PagingListViewModel,
        ISearchableWidgetViewModel
    {
        /// <summary>
        /// Most services go straight to the base list; the window manager, system services and tag
        /// repository are also kept because the search field and toolbar search are built later,
        /// during loading.
        /// </summary>
        public TableViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            ICommandDefinitionRepository commandDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory,
            IWindowManager windowManager,
            IImageProviders imageProviders,
            IFavorizingHandler favorizingHandler,
            IRadialMenuViewModelFactory radialMenuViewModelFactory,
            ISystemServices systemServices,
            ICoreTagRepository coreTagRepository
            )
            : base(mainThreadDispatcher, commandDefinitionRepository, commandHandlerFactory, imageProviders,
                favorizingHandler, radialMenuViewModelFactory, windowManager)
        {
            _windowManager = windowManager;
            _systemServices = systemServices;
            _coreTagRepository = coreTagRepository;
        }

        public override void Initialize()
        {
            base.Initialize();

            // The lambda reads `ViewState` each time the handler runs, so it restores the position
            // from the current view state rather than the state at initialization.
            var restorePositionHandler = new RestorePositionScrollHandler(() => ViewState);
            // An existing scroll handler is wrapped together with the restore handler instead of
            // being replaced, so both keep working.
            ScrollHandler = ScrollHandler == null
                ? restorePositionHandler
                : new CombiningScrollHandler(ScrollHandler, restorePositionHandler);
        }

        public override async Task LoadInitialAsync(IContext context)
        {
            await base.LoadInitialAsync(context);
           
            // Search is set up only after the base load has finished; when its conditions are not
            // met, `SearchField` stays null and the next step is skipped.
            InitializeSearch();

            if (SearchField != null)
            {
                await SearchField.LoadInitialAsync(context);
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            
            if (SearchField != null)
            {
                await SearchField.ApplyContext(context);
            }
            
            // These subscriptions are undone in `OnUnload`, which checks the same two interfaces
            // on `ContextItem`.
            if (ContextItem is IMassDataContextItemWithOrdering contextItemWithOrdering)
            {
                contextItemWithOrdering.OrderingChanged += OnOrderingChanged;
            }

            if (ContextItem is IMassDataContextItemWithCustomOrdering contextItemWithCustomOrdering)
            {
                contextItemWithCustomOrdering.CustomOrderingAvailableChanged += OnCustomOrderingAvailableChanged;
            }
        }

        protected override async Task LoadAfterApplyingContextAsync()
        {
            // Clearing the columns and the initialized flag makes the next `UpdateDisplayMode`
            // rebuild the columns even if the display mode has not changed. The context item's
            // columns are initialized before its data is loaded.
            ContextItemPageSize = DEFAULT_PAGE_SIZE;
            Columns = new TableColumns(Array.Empty<ITableColumn>());
            _columnsInitialized = false;

            await ContextItem.InitializeColumnsAsync();
            await ContextItem.LoadAsync();
        }

        /// <summary>
        /// The last argument is true when the owner form has no popup style, and also when there is
        /// no owner form.
        /// </summary>
        protected override MassDataListItemViewModel CreateItemViewModel(ICoreDataObject coreDataObject)
         => new TableItemViewModel(coreDataObject,
                ContextItem.SummaryConfiguration,
                ImageProviders,
                OwnerForm?.PopupStyle == null);

        public string SearchPlaceHolderText => SearchField?.Placeholder ?? string.Empty;

        public bool SearchFieldVisible
        {
            get => _searchFieldVisible;
            set
            {
                _searchFieldVisible = value;
                OnPropertyChanged(nameof(SearchFieldVisible));
            }
        }

        public bool SearchFieldFocused
        {
            get => _searchFieldFocused;
            set
            {
                _searchFieldFocused = value;
                OnPropertyChanged(nameof(SearchFieldFocused));
            }
        }

        /// <summary>
        /// This goes through `GetSearchContextItem` on every read, so it follows changes in the
        /// definition or the form context.
        /// </summary>
        public bool SearchAvailable => SearchContextItem != null;

        public string SearchCommandTitle => Strings.TableSearchButtonCaption;

        public IMassDataContextItemWithSearch SearchContextItem => GetSearchContextItem();

        ISearchWidgetViewModel ISearchableWidgetViewModel.SearchField => SearchField;

        public SearchFieldViewModel SearchField { get; private set; }

        public bool SearchFieldVisibleByDefault => true;

        public ICommand ClearSearchCommand => SearchField?.ClearSearchCommand;

        /// <summary>
        /// Returns null when there is no definition or no data source, or when the form context
        /// yields no item of the search type for that context item name.
        /// </summary>
        private IMassDataContextItemWithSearch GetSearchContextItem()
        {
            var massDataContextItemProperty = Definition?.DataSource;
            if (massDataContextItemProperty == null)
            {
                return null;
            }

            var contextItemName = massDataContextItemProperty.ContextItemName;
            if (!OwnerForm.Context.TryGetItemOrPrimary<IMassDataContextItemWithSearch>(contextItemName, out var contextItem))
            {
                return null;
            }

            return contextItem;
        }

        private void InitializeSearch()
        {
            // Search is wired up only when all three hold: this table is the form's root widget,
            // the header is a `FormHeaderViewModel`, and a searchable context item exists.
            if (OwnerForm.RootWidget == this &&
                OwnerForm.Header is FormHeaderViewModel &&
                SearchAvailable)
            {
                InitializeSearchFromTable();
            }
        }

        private void InitializeSearchFromTable()
        {
            InitializeSearchField();
            InitializeSearchToolbarItem();
        }

        /// <summary>
        /// Unlike `InitializeSearchFromTable`, this creates only the search field and adds no
        /// toolbar item.
        /// </summary>
        public void OnExternalSearchAttached()
        {
            InitializeSearchField();
        }

        private void InitializeSearchToolbarItem()
        {
            // Without a right-aligned toolbar, no toolbar search is added, but the search field
            // created just before still exists.
            var toolbar = OwnerForm.FindToolbar(Alignment.RIGHT);
            if (toolbar == null)
            {
                return;
            }

            var toolbarSearch = new ToolbarSearchViewModel(_windowManager);
            toolbarSearch.Initialize(new BaseWidgetDefinition(), OwnerForm);
            // The context is applied without awaiting it, so the toolbar item is added before that
            // work completes.
            toolbarSearch.ApplyContext(OwnerForm.Context).Forget();
            toolbarSearch.InitializeSearchFromTable();

            // Index 0 places the search item first in the right toolbar.
            toolbar.AddChild(toolbarSearch, 0);
        }

        private void InitializeSearchField()
        {
            // The search field targets this table by its `Name` and keeps the table visible even
            // when the search text is empty.
            var searchFieldDefinition = new SearchFieldWidgetDefinition
            {
                HideTargetViewerWhenEmpty = false,
                TargetViewer = Name
            };

            // Each call creates a new search field and assigns it over the previous one; tag
            // search is turned on for it.
            SearchField = new SearchFieldViewModel(_systemServices, _coreTagRepository, ImageProviders) {
                TagSearchEnabled = true
            };
            SearchField.Initialize(searchFieldDefinition, OwnerForm);
        }

        public TableDisplayMode DisplayMode
        {
            get => _displayMode;
            private set
            {
                _displayMode = value;
                OnPropertyChanged(nameof(DisplayMode));
            }
        }

        /// <summary>
        /// Setting the override recomputes the display mode at once; setting it to null returns to
        /// width-based selection.
        /// </summary>
        public TableDisplayMode? DisplayModeOverride
        {
            get => _displayModeOverride;
            set
            {
                _displayModeOverride = value;
                UpdateDisplayMode();
            }
        }

        public TableColumns Columns
        {
            get => _columns;
            private set
            {
                _columns = value;
                OnPropertyChanged(nameof(Columns));
            }
        }

        /// <summary>
        /// A new command object is created on every read of this property.
        /// </summary>
        public ICommand<CrossDimension> NotifyWidthChangeCommand
            => new SimpleCommand<CrossDimension>(OnWidthChanged);

        /// <summary>
        /// The stored width feeds both the display-mode choice and the column width calculations.
        /// </summary>
        private void OnWidthChanged(CrossDimension width)
        {
            _width = width;
            UpdateDisplayMode();
        }

        private void UpdateDisplayMode()
        {
            var newDisplayMode = GetDisplayModeForWidth();
            // A rebuild is skipped only when the columns were already built and the mode is
            // unchanged. A width change that keeps the same mode therefore leaves the existing
            // column widths as they are.
            if (_columnsInitialized && DisplayMode == newDisplayMode)
            {
                return;
            }

            DisplayMode = newDisplayMode;
            // The ordering indicators are refreshed right after the columns, because they refer to
            // the column objects just created.
            Columns = new TableColumns(CreateColumns());
            UpdateCurrentColumnOrdering();
            _columnsInitialized = true;
        }

        private TableDisplayMode GetDisplayModeForWidth()
        {
            // An override always wins over the width. Without one, a width of 568 gives Summary
            // and a width of 569 gives Columns.
            if (DisplayModeOverride.HasValue)
            {
                return DisplayModeOverride.Value;
            }
            if (_width >= 569d)
            {
                return TableDisplayMode.Columns;
            }
            return TableDisplayMode.Summary;
        }

        private IReadOnlyList<ITableColumn> CreateColumns()
        {
            // Summary mode has no columns at all. In Columns mode, a context item with no column
            // configurations falls back to the three summary-based columns.
            if (DisplayMode == TableDisplayMode.Summary)
            {
                return Array.Empty<ITableColumn>();
            }
            var columnConfigurations = ContextItem?.ColumnConfigurations;
            if (columnConfigurations == null || !columnConfigurations.Any())
            {
                return CreateColumnsFromSummary(_width);
            }
            return CreateColumnsFromColumnConfigurations(columnConfigurations, _width);
        }

        private IReadOnlyList<ITableColumn> CreateColumnsFromSummary(CrossDimension width)
        {
            var iconSpace = Dimensions.ListIconSize + Dimensions.TableCellLeftPadding;
            // The two text columns split what is left after the icon evenly. For a width of 600
            // and an icon space of 40, each gets 280, unless `TableColumnMinAutoWidth` is larger.
            var leftoverWidth =  (width.Value - iconSpace) / 2d;
            var columnWidth = CrossDimension.Max(leftoverWidth, Dimensions.TableColumnMinAutoWidth);
            return new ITableColumn[]
            {
                new TableIconColumn(string.Empty),
                new TableSummaryCaptionColumn(columnWidth),
                new TableSummaryDescriptionColumn(columnWidth)
            };
        }

        /// <summary>
        /// Builds columns in configuration order. Value columns without a positive configured width
        /// start at zero and have their indices recorded, so the remaining width can be shared
        /// among them afterwards.
        /// </summary>
        private IReadOnlyList<ITableColumn> CreateColumnsFromColumnConfigurations(
            IReadOnlyList<ColumnConfiguration> columnConfigurations, CrossDimension width)
        {
            var columns = new List<ITableColumn>();

            var iconExists = false;
            IList<int> columnIndicesWithoutDefinedWidth = null;
            var contextItemObjectTypeName = (ContextItem as IMassDataContextItemWithObjectType)?.ObjectType.Name;

            foreach (var columnConfiguration in columnConfigurations)
            {
                if (IsIconColumn(contextItemObjectTypeName, columnConfiguration.FieldName))
                {
                    // A configured icon width is used only if it is at least
                    // `TableColumnIconWidth`; otherwise that minimum is used.
                    var columnWidth = columnConfiguration.Width != null &&
                                      columnConfiguration.Width >= Dimensions.TableColumnIconWidth
                        ? new CrossDimension(columnConfiguration.Width.Value)
                        : new CrossDimension(Dimensions.TableColumnIconWidth);
                    columns.Add(new TableFieldIconColumn(columnConfiguration.Caption, columnConfiguration.FieldName,
                        columnConfiguration.IsDatabaseField, columnWidth));
                    iconExists = true;
                }
                else
                {
                    var columnWidth = CrossDimension.Zero;
                    var isWidthDefined = columnConfiguration.Width != null && columnConfiguration.Width > 0;
                    if (isWidthDefined)
                    {
                        // A configured server width is scaled by
                        // `TableServerColumnWidthMultiplier`, raised to at least
                        // `TableColumnMinWidth`, and then padded on the left.
                        columnWidth = Math.Max(columnConfiguration.Width.Value * Dimensions.TableServerColumnWidthMultiplier, Dimensions.TableColumnMinWidth) + Dimensions.TableCellLeftPadding;
                    }
                    
                    columns.Add(new TableFieldValueColumn(columnConfiguration.FieldName, columnConfiguration.Caption,
                        columnConfiguration.IsDatabaseField, columnWidth));
                    
                    if (!isWidthDefined)
                    {
                        columnIndicesWithoutDefinedWidth ??= new List<int>();
                        columnIndicesWithoutDefinedWidth.Add(columns.Count - 1);
                    }
                }
            }

            // When no configured icon column exists, a generic one is put first. Every recorded
            // index is shifted by one so it still points at the same value column.
            if (!iconExists)
            {
                columns.Insert(0, new TableIconColumn(string.Empty));
                if (columnIndicesWithoutDefinedWidth != null)
                {
                    for (var i = 0; i < columnIndicesWithoutDefinedWidth.Count; i++)
                    {
                        columnIndicesWithoutDefinedWidth[i] = columnIndicesWithoutDefinedWidth[i] + 1;
                    }
                }
            }

            if (columnIndicesWithoutDefinedWidth != null && columnIndicesWithoutDefinedWidth.Any())
            {
                // Auto-width columns are still zero here, so only the fixed columns and the icon
                // reduce the available width.
                var autoWidthColumnsWidth = width.Value;
                foreach (var column in columns)
                {
                    autoWidthColumnsWidth -= column.Width.Value;
                }
                
                // Example: with a width of 1000, fixed columns totalling 400 and three auto
                // columns, each auto column gets floor(600 / 3) = 200. If the fixed columns exceed
                // the width, the negative result gives way to `TableColumnMinAutoWidth`.
                var autoWidthColumnsDividedWidth = Math.Max(Dimensions.TableColumnMinAutoWidth, Math.Floor(autoWidthColumnsWidth / columnIndicesWithoutDefinedWidth.Count));
                foreach (var columnIndexToAdjust in columnIndicesWithoutDefinedWidth)
                {
                    // Columns are replaced in place by clones with the new width, so the column
                    // order is preserved.
                    columns[columnIndexToAdjust] = columns[columnIndexToAdjust].Clone(autoWidthColumnsDividedWidth);
                }
            }
            
            return columns;
        }

        /// <summary>
        /// Only the company, contact and organisation flag fields of address objects are shown as
        /// icons; a null object type name never matches.
        /// </summary>
        private bool IsIconColumn(ObjectTypeName objectTypeName, FieldName fieldName)
         => objectTypeName == ObjectTypeNames.Address &&
            (fieldName == FieldNames.Address.IsCompany ||
             fieldName == FieldNames.Address.IsContact ||
             fieldName == FieldNames.Address.IsOrganisation);

        public ICommand<ITableColumn> ColumnTappedCommand => new SimpleCommand<ITableColumn>(OnColumnTapped);

        public TableColumnOrderingCollection CurrentColumnOrdering
        {
            get => _currentColumnOrdering;
            private set
            {
                _currentColumnOrdering = value;
                OnPropertyChanged(nameof(CurrentColumnOrdering));
            }
        }

        /// <summary>
        /// Only the loss of custom ordering clears the indicators; when it becomes available again,
        /// nothing is refreshed here.
        /// </summary>
        private void OnCustomOrderingAvailableChanged(object sender, EventArgs eventArgs)
        {
            if (ContextItem is IMassDataContextItemWithCustomOrdering contextItemWithCustomOrdering && 
                !contextItemWithCustomOrdering.CustomOrderingAvailable)
            {
                CurrentColumnOrdering = null;
            }
        }

        private void OnOrderingChanged(object sender, EventArgs eventArgs)
        {
            UpdateCurrentColumnOrdering();
        }

        private void UpdateCurrentColumnOrdering()
        {
            // Summary mode has no columns to mark, so any ordering is dropped.
            if (DisplayMode == TableDisplayMode.Summary || Columns == null)
            {
                CurrentColumnOrdering = null;
                return;
            }
            
            if (!(ContextItem is IMassDataContextItemWithOrdering contextItem) ||
                contextItem.Ordering == null ||
                !contextItem.Ordering.Any())
            {
                CurrentColumnOrdering = null;
                return;
            }

            // A rank is the 1-based position in the context item's ordering and is kept even when
            // earlier orderings are dropped for lacking a column. An ordering of A, B, C with no
            // column for B yields ranks 1 and 3.
            var orderings = contextItem.Ordering
                .Select((ordering, itemIndex) => new
                {
                    FieldColumn = GetTableFieldColumnByFieldName(ordering.Field),
                    ordering.Direction,
                    Rank = itemIndex + 1
                })
                .Where(ordering => ordering.FieldColumn != null)
                .Select(ordering => new TableColumnOrdering(ordering.FieldColumn, ordering.Direction, ordering.Rank));

            var customOrderingApplied = contextItem is IMassDataContextItemWithCustomOrdering contextItemWithCustomOrdering && contextItemWithCustomOrdering.CustomOrderingSet;

            var tableColumnOrderingCollection = new TableColumnOrderingCollection(orderings, customOrderingApplied);
            
            // An ordering that matches no visible column produces null rather than an empty
            // collection.
            CurrentColumnOrdering = tableColumnOrderingCollection.Any() ? tableColumnOrderingCollection : null;
        }

        private ITableFieldColumn GetTableFieldColumnByFieldName(FieldName fieldName)
        {
            var columns = Columns;
            if (columns == null)
            {
                return null;
            }

            // If several field columns share a field name, only the first one is used.
            return columns.OfType<ITableFieldColumn>()
                .FirstOrDefault(column => column.FieldName == fieldName);
        }

        private void OnColumnTapped(ITableColumn column)
        {
            // A tap does nothing unless custom ordering is currently available and the tapped
            // column is a sortable field column.
            if (!(ContextItem is IMassDataContextItemWithCustomOrdering contextItemWithCustomOrdering) ||
                !contextItemWithCustomOrdering.CustomOrderingAvailable ||
                !(column is ITableFieldColumn fieldColumn) ||
                !fieldColumn.Sortable)
            {
                return;
            }

            var nextSortOrderDirection = GetInvertedSortOrderDirectionForColumn(fieldColumn);
            // The new ordering holds just the tapped field, replacing any multi-field ordering,
            // and the request is not awaited.
            contextItemWithCustomOrdering
                .ReorderCustomAsync(new[] {new QueryOrdering {Field = fieldColumn.FieldName, Direction = nextSortOrderDirection}})
                .Forget();
        }

        private SortOrderDirection GetInvertedSortOrderDirectionForColumn(ITableFieldColumn column)
        {
            // The direction is taken from the current indicators, so a column that has none shown
            // is treated as unsorted.
            var direction = CurrentColumnOrdering?.FirstOrDefault(currentColumnOrdering => currentColumnOrdering.Column.FieldName == column.FieldName)?.Direction;
                                
            // Ascending flips to descending; descending, or no current direction, becomes
            // ascending.
            return direction == SortOrderDirection.Ascending
                ? SortOrderDirection.Descending
                : SortOrderDirection.Ascending;
        }

        public override void OnUnload()
        {
            // Handlers are removed from the same interfaces they were added to in `ApplyContext`,
            // so the context item no longer holds a reference to this table.
            if (ContextItem is IMassDataContextItemWithOrdering contextItemWithOrdering)
            {
                contextItemWithOrdering.OrderingChanged -= OnOrderingChanged;
            }

            if (ContextItem is IMassDataContextItemWithCustomOrdering contextItemWithCustomOrdering)
            {
                contextItemWithCustomOrdering.CustomOrderingAvailableChanged -= OnCustomOrderingAvailableChanged;
            }

            // The search field is unloaded before the base list tears itself down.
            SearchField?.OnUnload();
 
            base.OnUnload();
        }

        private readonly IWindowManager _windowManager;
        private readonly ISystemServices _systemServices;
        private readonly ICoreTagRepository _coreTagRepository;

        private bool _searchFieldVisible;
        private bool _searchFieldFocused;
        private CrossDimension _width;
        /// <summary>
        /// False forces the next `UpdateDisplayMode` to rebuild columns; it is reset in
        /// `LoadAfterApplyingContextAsync`.
        /// </summary>
        private bool _columnsInitialized;
        private TableDisplayMode? _displayModeOverride;

        /// <summary>
        /// The table starts in Columns mode until a width report or an override selects the actual
        /// mode.
        /// </summary>
        private TableDisplayMode _displayMode = TableDisplayMode.Columns;
        private TableColumns _columns;
        private TableColumnOrderingCollection _currentColumnOrdering;
    }
}

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Search;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    /// <summary>
    /// Holds the toolbar's show-search button and moves the search field between the toolbar and
    /// the searchable root widget depending on the display class.
    /// </summary>
    public class ToolbarSearchViewModel : ContainerViewModel<IBaseWidgetDefinition>, IDefaultHeaderDynamicSizedItem, IToolbarItemWithCustomCommandItem
    {
        /// <summary>
        /// Ordered from hidden to shown; the visibility update only ever raises the state to
        /// Visible and never lowers it back.
        /// </summary>
        private enum ToolbarSearchVisibility
        {
            Invisible,
            /// <summary>
            /// The field is shown by default, but where it appears depends on the display class,
            /// which is only known once the layout is initialized.
            /// </summary>
            WidgetFieldVisibleByDefault,
            Visible
        }

        private const string SHOWSEARCH_ICON = "command_search";

        private readonly IWindowManager _windowManager;

        /// <summary>
        /// A reference to the view model for the button that is used to show the search
        /// </summary>
        private CustomToolbarButtonViewModel _showSearchButtonViewModel;

        /// <summary>
        /// Reference to the search widget in the default search bar
        /// </summary>
        private ISearchableWidgetViewModel _searchableWidget;

        /// <summary>
        /// Condition token that reflects whether there is any widget that can be used
        /// to provide a search.
        /// </summary>
        private readonly IConditionToken _searchAvailableConditionToken;

        /// <summary>
        /// Flag that is true if any widget on this form can be used as provider of a search.
        /// </summary>
        private bool _searchAvailable;

        /// <summary>
        /// Current search bar visibility
        /// </summary>
        private ToolbarSearchVisibility _searchVisibility;

        /// <inheritdoc cref="SearchFieldVisible"/>
        private bool _searchFieldVisible;

        /// <inheritdoc cref="SearchFieldFocused"/>
        private bool _searchFieldFocused;

        /// <summary>
        /// Gets the command item representing the search action in overflow menu.
        /// </summary>
        public ICommandItem CommandItem => _showSearchButtonViewModel;

        /// <inheritdoc />
        public event EventHandler CommandItemVisibilityChanged;

        /// <summary>
        /// Widget viewmodel for the search text field. This propery is initialized when the
        /// search widgets are initialized.
        /// </summary>
        public ISearchWidgetViewModel SearchField { get; private set; }

        /// <inheritdoc />
        protected override bool HideWhenAllChildrenAreHidden => false;

        /// <summary>
        /// Gets a value indicating whether the search field is visible or not.
        /// </summary>
        public bool SearchFieldVisible
        {
            get => _searchFieldVisible;
            private set
            {
                _searchFieldVisible = value;
                OnPropertyChanged(nameof(SearchFieldVisible));
            }
        }
        
        /// <summary>
        /// Gets a value indicating wether the search field is focused.
        /// </summary>
        public bool SearchFieldFocused
        {
            get => _searchFieldFocused;
            private set
            {
                _searchFieldFocused = value;
                OnPropertyChanged(nameof(SearchFieldFocused));
            }
        }

        /// <inheritdoc />
        public event EventHandler ItemSizeChanged;

        /// <summary>
        /// Command that can be used to clear the current search filter
        /// </summary>
        public ICommand ClearSearchCommand => SearchField?.ClearSearchCommand;

        /// <summary>
        /// Gets the current placeholder text
        /// </summary>
        public string SearchPlaceHolderText => SearchField?.Placeholder;

        public ToolbarSearchViewModel(IWindowManager windowManager)
        {
            _windowManager = windowManager;

            // Initialize available condition
            _searchAvailableConditionToken = VisibilityAggregator.AddConditionFunc(() => _searchAvailable);
        }

        /// <inheritdoc />
        public override async Task LoadInitialAsync(IContext context)
        {
            await base.LoadInitialAsync(context);

            // Register to event when the search bar is loaded as part of the toolbar.
            if (OwnerForm.Header is DefaultHeaderViewModel)
            {
                InitializeSearchFromToolbar();
            }
        }

        /// <summary>
        /// Initializes the toolbar search bar according to the visibility and settings sent
        /// from the remote side, provided the search bar is part of the default header
        /// toolbar.
        /// </summary>
        private void InitializeSearchFromToolbar()
        {
            _searchableWidget = OwnerForm.RootWidget as ISearchableWidgetViewModel;
            if (_searchableWidget == null)
            {
                return;
            }

            // This must be set before any early return, because the condition token reads it; a
            // form with no search keeps the container hidden.
            _searchAvailable = _searchableWidget.SearchAvailable;
            if (!_searchAvailable)
            {
                return;
            }

            // Inform searchable widget about external search is attached.
            _searchableWidget.OnExternalSearchAttached();

            InitializeSearchWidgets();
        }

        /// <summary>
        /// Initializes the toolbar search bar outsite the "normal" toolbar booting procedure in reaction to the display
        /// of a table.
        /// Table can always show a search button, so the search button and the search field are always activated
        /// in contrast to a form program that could have set a static result with which no search is available.
        /// </summary>
        public void InitializeSearchFromTable()
        {
            // This path skips the SearchAvailable check and forces availability on, because a
            // table can always search.
            _searchableWidget = OwnerForm.RootWidget as ISearchableWidgetViewModel;
            if (_searchableWidget == null)
            {
                return;
            }

            _searchAvailable = true;
            InitializeSearchWidgets();
        }

        /// <summary>
        /// The button must exist before the visibility update runs, since
        /// UpdateSearchWidgetVisibilities returns early while the button is null.
        /// </summary>
        private void InitializeSearchWidgets()
        {
            // Create button that can be used to open the search field
            InitializeSearchButton();

            SearchField = _searchableWidget.SearchField;
            _searchAvailableConditionToken.Reevaluate();

            // Initial update of search field visibilities
            InitializeSearchWidgetVisibilities();

            if (SearchField != null)
            {
                // Register to changes in the active search on the search widget
                SearchField.ActiveSearchChanged += OnActiveSearchChanged;
            }
        }

        /// <summary>
        /// The button sits in the overflow menu, where CommandItem exposes it; ShowSearchField is
        /// its only action.
        /// </summary>
        private void InitializeSearchButton()
        {
            _showSearchButtonViewModel = new CustomToolbarButtonViewModel(ButtonStyle.ICON,
                _searchableWidget.SearchCommandTitle,
                CrossImage.FromResource(SHOWSEARCH_ICON),
                new SimpleCommand(ShowSearchField))
            {
                InOverflow = true
            };

            // It gets an empty definition because the button is built in code rather than from a
            // form definition.
            _showSearchButtonViewModel.Initialize(new BaseWidgetDefinition(), OwnerForm);

            AddChild(_showSearchButtonViewModel);
        }

        /// <summary>
        /// Initializes the visibility of the search button and the search field
        /// that are displayed in the search bar.
        /// </summary>
        private void InitializeSearchWidgetVisibilities()
        {
            // Otherwise the state stays at its default, Invisible, which leaves only the search
            // button shown.
            if (_searchableWidget.SearchFieldVisibleByDefault)
            {
                // when searchable widget wants to show the search field visible by default, the search bar search state is set
                // so that depending on the real search bar display that is only available when the layout is initialized, the 
                // widget either decides that its own search field or the search field of the search bar is shown.
                _searchVisibility = ToolbarSearchVisibility.WidgetFieldVisibleByDefault;
            }

            UpdateSearchWidgetVisibilities();
        }

        private void ShowSearchField()
        {
            _searchVisibility = ToolbarSearchVisibility.Visible;

            // Update visibility of search widgets
            UpdateSearchWidgetVisibilities();

            // Focus the search field
            if (SearchFieldVisible)
            {
                // Search field is shown on the toolbar
                SearchFieldFocused = true;
                // Setting true and then false raises two change notifications, so the view can
                // focus again on a later click even though the stored value ends up false.
                SearchFieldFocused = false;
            }
            else
            {
                // Search field is shown in the widget itself
                if (_searchableWidget.SearchFieldVisible)
                {
                    // This is the same true-then-false pulse, applied to the widget's own search
                    // field.
                    _searchableWidget.SearchFieldFocused = true;
                    _searchableWidget.SearchFieldFocused = false;
                }
            }
        }

        private void UpdateSearchWidgetVisibilities()
        {
            UpdateSearchWidgetVisibilities(_windowManager.CurrentDisplayClass);
        }

        /// <summary>
        /// On these display classes the field belongs in the toolbar; on the others it goes inside
        /// the widget.
        /// </summary>
        private static readonly DisplayClass[] ToolbarSearchBarDisplayClasses = { DisplayClass.Medium, DisplayClass.Large, DisplayClass.XLarge };
        private void UpdateSearchWidgetVisibilities(DisplayClass displayClass)
        {
            // Both are null until initialization has run, for example when the header is not a
            // default header.
            if (_searchableWidget == null || _showSearchButtonViewModel == null)
            {
                return;
            }

            // Show the search field when it has an active search, independent of the current visibility
            if (_searchVisibility != ToolbarSearchVisibility.Visible)
            {
                ISearchWidgetViewModel field = _searchableWidget.SearchField;
                if (field != null && field.HasActiveSearch)
                {
                    // An active filter keeps the field visible, so the user can see and clear it
                    // even if it was never opened.
                    _searchVisibility = ToolbarSearchVisibility.Visible;
                }
            }

            // Determine the visibility of the search field in relation to the size class
            bool searchFieldIsOnToolbar = IsSearchFieldOnToolbar(displayClass);
            bool showSearchFieldInToolbar;
            bool showWidgetSearchField;
            bool showSearchButton;

            switch (_searchVisibility)
            {
                case ToolbarSearchVisibility.Invisible:
                    showSearchFieldInToolbar = false;
                    showWidgetSearchField = false;
                    showSearchButton = true;
                    break;

                case ToolbarSearchVisibility.WidgetFieldVisibleByDefault:
                    showSearchFieldInToolbar = false;
                    showWidgetSearchField = !searchFieldIsOnToolbar;
                    // On the toolbar the widget field is hidden, so the button stays available to
                    // open the toolbar field.
                    showSearchButton = searchFieldIsOnToolbar;
                    break;

                case ToolbarSearchVisibility.Visible:
                    showSearchFieldInToolbar = searchFieldIsOnToolbar;
                    showWidgetSearchField = !searchFieldIsOnToolbar;
                    showSearchButton = false;
                    break;

                default:
                    return;
            }

            // Update visibilities if changed
            bool sizeChanged = false;
            // Only the toolbar field and the button take toolbar space; the widget field does not
            // set sizeChanged.
            if (SearchFieldVisible != showSearchFieldInToolbar)
            {
                SearchFieldVisible = showSearchFieldInToolbar;
                sizeChanged = true;
            }

            if (_searchableWidget.SearchFieldVisible != showWidgetSearchField)
            {
                _searchableWidget.SearchFieldVisible = showWidgetSearchField;
            }

            if (_showSearchButtonViewModel.Visibility != showSearchButton)
            {
                _showSearchButtonViewModel.Visibility = showSearchButton;
                sizeChanged = true;
                // This tells the overflow menu to re-query CommandItem visibility.
                CommandItemVisibilityChanged?.Invoke(this, EventArgs.Empty);
            }

            if (sizeChanged)
            {
                ItemSizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private bool IsSearchFieldOnToolbar(DisplayClass displayClass)
        {
            return ToolbarSearchBarDisplayClasses.Contains(displayClass);
        }

        /// <inheritdoc />
        public override void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass)
        {
            base.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);

            // The update runs only when the change crosses between toolbar and non-toolbar
            // classes, for example Regular to Large does not trigger it.
            bool wasOnToolbar = IsSearchFieldOnToolbar(previousDisplayClass);
            bool isOnToolbar = IsSearchFieldOnToolbar(newDisplayClass);
            if (wasOnToolbar != isOnToolbar)
            {
                UpdateSearchWidgetVisibilities(newDisplayClass);
            }
        }

        private void OnActiveSearchChanged(object sender, EventArgs eventArgs)
        {
            UpdateSearchWidgetVisibilities();
        }

        /// <inheritdoc />
        public override void OnUnload()
        {
            // Unsubscribe before unloading the field so the field does not keep this view model
            // alive.
            if (SearchField != null)
            {
                SearchField.ActiveSearchChanged -= OnActiveSearchChanged;
            }
            SearchField?.OnUnload();

            base.OnUnload();
        }
    }
}

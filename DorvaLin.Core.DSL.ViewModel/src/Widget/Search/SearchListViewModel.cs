/*
 * A list view model whose items come from a search field that it owns and configures for itself.
 * LoadInitialAsync loads the base list and derives from the definition's AutoHide and
 * HideWhenEmpty settings whether an empty search should show every record. It then initializes the
 * search field to target this list by name and loads it. ApplyContext applies the context to both,
 * subscribes to search changes, runs an empty search when configured to, and refreshes the
 * "display all" button; OnUnload removes that subscription. Items pass through the extended-list
 * helper before they are set, and the extended entry and the display-all command both navigate to
 * the definition's ExtendedListEntryAction.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.SearchField;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search
{
    /// <summary>
    /// A list whose items are determined by its own search field.
    /// </summary>
    public class SearchListViewModel : MassDataListViewModel
    {
        private ISearchListDefinition Definition => (ISearchListDefinition)BaseDefinition;

        private bool _emptySearchDisplaysAllRecords;
        private bool _displayAllCommandVisible;

        //--------------------------------------------------------------------------------
        /// <summary>
        ///     Create a new instance of <see cref="SearchListViewModel" />.
        /// </summary>
        public SearchListViewModel(IMainThreadDispatcher mainThreadDispatcher, ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory, IImageProviders imageProviders, IFavorizingHandler favorizingHandler, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager, SearchFieldViewModel searchFieldViewModel)
        :
            base(mainThreadDispatcher, commandDefinitionRepository, commandHandlerFactory, imageProviders, favorizingHandler, radialMenuViewModelFactory, windowManager)
        {
            SearchField = searchFieldViewModel;
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        ///     Loads the data by setting the context.
        /// </summary>
        /// <param name="context">The context which is needed to load the data.</param>
        public override async Task LoadInitialAsync(IContext context)
        {
            await base.LoadInitialAsync(context);

            // Empty search shows all records unless the list hides when empty and never
            // auto-hides, or auto-hides even on an empty search. For example, DISABLED with
            // HideWhenEmpty gives false, and so does ENABLED.
            _emptySearchDisplaysAllRecords = !((Definition.AutoHide == AutoHideMode.DISABLED && Definition.HideWhenEmpty) ||(Definition.AutoHide == AutoHideMode.ENABLED));

            // This has to run after the flag is computed, because the search field copies its
            // negation into EmptySearchDisabled.
            SetupSearchField();

            // The search field is loaded only after SetupSearchField has initialized it with its
            // definition and owner form.
            await SearchField.LoadInitialAsync(context);
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        ///     Applies the context to this widget and its search field and
        ///     executes an empty search if it is configured to display all records.
        /// </summary>
        /// <param name="context">The context to apply.</param>
        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            await SearchField.ApplyContext(context);

            //  Emtpy search may be done only after context is applied, as new empty search depends on context
            //  state which is given by topics and the like
            SearchField.ActiveSearchChanged += OnSearchFieldActiveSearchChanged;
            if (_emptySearchDisplaysAllRecords)
            {
                // An empty string runs as a search term to fill the list with all records; in this
                // case the search field was set up with EmptySearchDisabled false.
                await SearchField.ExecuteSearchCommand.ExecuteAsync(string.Empty);
            }

            // This runs after the possible empty search, so the button state reflects whether a
            // search is active at this point.
            UpdateDisplayAllVisibility();
        }

        protected override Task LoadAfterApplyingContextAsync()
        {
            // The item limit is written into the context item after the context is applied;
            // OnShownAgain writes it again when the widget reappears.
            SetDataObjectLimitInContextItem();
            return Task.CompletedTask;
        }

        public override void OnShownAgain()
        {
            base.OnShownAgain();
            SetDataObjectLimitInContextItem();
        }

        public SearchFieldViewModel SearchField { get; }
        /// <summary>
        /// The list's own clear command forwards to the search field's command, so both act on the
        /// same search state.
        /// </summary>
        public System.Windows.Input.ICommand ClearSearchCommand => SearchField.ClearSearchCommand;

        private void SetupSearchField()
        {
            // The search field targets this list through the list's Name, and it does not hide the
            // list when it finds nothing.
            SearchFieldWidgetDefinition searchFieldDefinition = new SearchFieldWidgetDefinition()
            {
                HideTargetViewerWhenEmpty = false,
                TargetViewer = Name
            };

            // This is the inverse of the flag. For example, with AutoHide ENABLED the flag is
            // false, so empty searches are disabled on the field.
            SearchField.EmptySearchDisabled = !_emptySearchDisplaysAllRecords;
            SearchField.TagSearchEnabled = true;
            SearchField.Initialize(searchFieldDefinition, OwnerForm);
        }

        private void OnSearchFieldActiveSearchChanged(object sender, System.EventArgs eventArgs)
        {
            UpdateDisplayAllVisibility();
        }

        private void SetDataObjectLimitInContextItem()
        {
            ExtendedListUtils.SetDataObjectLimit(ContextItem, Definition.MaxItemsShown, Definition.ExtendedListEntryMode);
        }

        protected override void OnBeforeSetItems(System.Collections.ObjectModel.ObservableCollection<MassDataListItemViewModel> itemViewModels)
        {
            base.OnBeforeSetItems(itemViewModels);
            // The helper receives the definition's limit, entry mode and caption, and the owner
            // form's popup style, which is null when there is no owner form.
            // ExtendedListButtonSelected serves as the entry's callback.
            ExtendedListUtils.ProcessItemsForExtendedList(itemViewModels, Definition.MaxItemsShown, Definition.ExtendedListEntryMode, Definition.ExtendedListEntryCaption, OwnerForm?.PopupStyle, ExtendedListButtonSelected);
        }
        private void ExtendedListButtonSelected()
        {
            var intent = Definition.ExtendedListEntryAction;
            // A copy is passed when the context item supports cloning; otherwise the same instance
            // goes to the navigation target.
            IContextItem contextItemClone = (ContextItem as ICloneableContextItem)?.Clone() ?? ContextItem;
            OwnerForm?.Navigate(intent, contextItemClone);
        }

        public string DisplayAllButtonLabel => Strings.SearchListShowAllButtonLabel;

        public bool DisplayAllCommandVisible
        {
            get => _displayAllCommandVisible;
            set
            {
                // An unchanged value returns early, so no PropertyChanged event is raised.
                if (value == _displayAllCommandVisible)
                {
                    return;
                }
                _displayAllCommandVisible = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Each read of this property creates a new SimpleCommand instance.
        /// </summary>
        public System.Windows.Input.ICommand DisplayAllCommand => new SimpleCommand(DisplayAllResults);

        private void UpdateDisplayAllVisibility()
        {
            bool searchActive = SearchField.HasActiveOrEmptySearch;
            // With ExtendedListEntryMode Show, the button is always hidden. In any other mode it
            // is shown only while HasActiveOrEmptySearch is false.
            DisplayAllCommandVisible = (Definition.ExtendedListEntryMode != ExtendedListEntryMode.Show) && !searchActive;
        }

        private void DisplayAllResults()
        {
            var intent = Definition.ExtendedListEntryAction;
            IContextItem contextItemClone = (ContextItem as ICloneableContextItem)?.Clone();
            if (contextItemClone != null)
            {
                // Unlike the extended entry, this path also copies a non-empty list caption onto a
                // cloned MassDataContextItem. An item that cannot be cloned is passed on with its
                // caption unchanged.
                if (!string.IsNullOrEmpty(Caption) && (contextItemClone is MassDataContextItem massDataContextItem))
                {
                    massDataContextItem.Caption = Caption;
                }
            }
            var intentContextItem = contextItemClone ?? ContextItem;
            OwnerForm?.Navigate(intent, intentContextItem);
        }

        public override void OnUnload()
        {
            // This removes the handler that ApplyContext subscribed, before the base class
            // unloads.
            SearchField.ActiveSearchChanged -= OnSearchFieldActiveSearchChanged;
            base.OnUnload();
        }
    }
}

/*
 * Drives a smart-search table made of a filter selector and a validated search text. The selector
 * lists an "All" entry followed by one entry per searchable object type. When the searcher
 * recognises a leading type word in the typed text, that word is stripped from the term and
 * SetObjectTypeNameFilter switches the selector to that type. Changing the filter reruns the
 * search if a term is present, notifies bindings of the selected filter and icon, and closes any
 * open popup. Each search sends the current term, the page index and the selected entry's id to
 * the searcher, fifty results per page.
 */
using System.Windows.Input;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.SmartSearch;
using DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Validation;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.RadialMenu;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource.Strings;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.SmartSearch
{
    public partial class SmartSearchTableViewModel : SmartSearchViewModelBase<SmartSearchTableDefinition>
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;

        private readonly SelectorViewModel _filterSelector;

        /// <summary>
        /// Popup to close once a filter is chosen. The null-conditional call in SelectAFilter lets
        /// a selection go through when no popup is open.
        /// </summary>
        private PopupViewModel _popup;

        /// <summary>
        /// The cast holds because every choice given to the selector is built as a FilterItem.
        /// </summary>
        public FilterItem SelectedFilter => (FilterItem)_filterSelector.SelectedItem;

        public string SelectedIcon => _filterSelector.SelectedItem.Icon.ImageResourceName;

        public ValidatedString SearchText { get; }

        public SmartSearchTableViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            ICoreDataObjectFactory coreDataObjectFactory,
            SmartSearchCaptionFieldHandler captionFieldHandler,
            SmartSearchDescriptionFieldHandler descriptionFieldHandler,
            SmartSearchIconFieldHandler iconFieldHandler,
            IDelayedExecutorFactory delayedExecutorFactory,
            IDataObjectRepository dataObjectRepository,
            IDeviceInfoProvider deviceInfoProvider,
            IImageLoaderProvider imageLoaderProvider,
            IFavorizingHandler favorizingHandler,
            MassDataListItemIsFavoriteUpdater listListItemIsFavoriteUpdater,
            ISmartSearcher smartSearcher,
            IIconNameRepository iconNameRepository,
            IPopupViewModelFactory popupViewModelFactory,
            IWindowManager windowManager,
            IObjectTypeDefinitionRepository definitionRepository,
            IRadialMenuViewModelFactory radialMenuViewModelFactory)
        : base(
            mainThreadDispatcher,
            coreDataObjectFactory,
            captionFieldHandler,
            descriptionFieldHandler,
            iconFieldHandler,
            delayedExecutorFactory,
            dataObjectRepository,
            deviceInfoProvider,
            imageLoaderProvider,
            favorizingHandler,
            listListItemIsFavoriteUpdater,
            smartSearcher,
            radialMenuViewModelFactory,
            windowManager)
        {
            _popupViewModelFactory = popupViewModelFactory;
            const string firstItemId = "";
            // The list puts "All" first, then the searchable types in the order the searcher
            // reports them. ToList takes a snapshot, so later changes to the searcher's type set
            // do not reach the selector.
            var firstItem = new FilterItem(firstItemId, Strings.All, new CrossImage("type_selector_all_type"));
            var filterItems = new[] { firstItem }.Concat(smartSearcher.SearchableObjectTypeNames.Select(objectTypeName => CreateFilterItems(iconNameRepository, objectTypeName, definitionRepository))).ToList();

            // "All" starts selected, so SelectedFilter and SelectedIcon have a value before the
            // user picks anything.
            _filterSelector = new SelectorViewModel(SelectFilterCommand, filterItems, firstItem);

            // The validator gets SetObjectTypeNameFilter so that a recognised type prefix in the
            // typed text can move the selector while the input is being validated.
            SearchText = new SmartSearchValidatedSearchText(smartSearcher, SetObjectTypeNameFilter);
            SearchText.RegisterValueProperty(this, viewModel => viewModel.SearchTerm);
        }

        /// <summary>
        /// The entry's id is the type name as text, which SetObjectTypeNameFilter later compares
        /// with parsed filters. Its label is the singular display name from the type definition,
        /// and its icon name comes from the icon repository.
        /// </summary>
        private static FilterItem CreateFilterItems(IIconNameRepository iconNameRepository, ObjectTypeName objectTypeName, IObjectTypeDefinitionRepository definitionRepository)
        {
            string displayName = definitionRepository.ResolveByObjectTypeName(objectTypeName).DisplayNameSingular;
            var iconName = iconNameRepository.GetIconNameForObjectTypeName(objectTypeName);

            return new FilterItem((string)objectTypeName, displayName, new CrossImage(iconName));
        }

        public ICommand FilterChangeCommand => new SimpleCommand(ShowChangePopup);
        private ICommand SelectFilterCommand => new SimpleCommand<FilterItem>(SelectAFilter);

        /// <summary>
        /// Looks up the entry whose id equals the type name's text. A type with no entry leaves the
        /// selection unchanged instead of failing.
        /// </summary>
        private void SetObjectTypeNameFilter(ObjectTypeName objectTypeName)
        {
            var desiredFilter = _filterSelector.Choices.OfType<FilterItem>().FirstOrDefault(filterItem => filterItem.Id == (string)objectTypeName);
            if (desiredFilter != null)
            {
                SelectAFilter(desiredFilter);
            }
        }

        /// <summary>
        /// The selection is stored before the search runs because Search reads SelectedFilter for
        /// the type restriction. A null, empty or whitespace-only term skips the search, but
        /// property notifications and closing the popup still happen.
        /// </summary>
        private void SelectAFilter(FilterItem filterItem)
        {
            _filterSelector.SelectedItem = filterItem;
            if (! string.IsNullOrWhiteSpace(SearchTerm))
            {
                ExecuteSearchCommand.Execute(null);
            }
            OnPropertyChanged(nameof(SelectedFilter));
            OnPropertyChanged(nameof(SelectedIcon));
            _popup?.Close();
        }

        protected override async Task<SmartSearchResult> Search(CancellationToken cancellationToken)
        {
            // Page size is fixed at 50. The selected entry's id is cast to ObjectTypeName to
            // restrict the type, and a null selection passes null through the null-conditional.
            return await SmartSearcher.ExecuteSearch(SearchTerm, PageIndexToLoad, 50, (ObjectTypeName)SelectedFilter?.Id, cancellationToken);
        }

        /// <summary>
        /// Validates the raw search text and, as a side effect, pushes any recognised type prefix
        /// to the owning view model.
        /// </summary>
        private class SmartSearchValidatedSearchText : ValidatedString
        {
            private readonly ISmartSearcher _smartSearcher;
            private readonly Action<ObjectTypeName> _setFilterAction;

            public SmartSearchValidatedSearchText(ISmartSearcher smartSearcher, Action<ObjectTypeName> setFilterAction)
                : base(string.Empty)
            {
                _smartSearcher = smartSearcher;
                _setFilterAction = setFilterAction;
            }

            /// <summary>
            /// Example: if the searcher splits "X smith" and X resolves to a searchable type, the
            /// validated value becomes "smith" and the selector moves to X's entry before Valid is
            /// returned. Without a recognised prefix, the input is kept unchanged and reported as
            /// Invalid.
            /// </summary>
            protected override ValueValidationResult Validate(string inputValue, out string validatedValue)
            {
                ObjectTypeName filter;
                string searchTerm;
                if (_smartSearcher.TrySplitFilterFromSearchTerm(inputValue, out filter, out searchTerm))
                {
                    validatedValue = searchTerm;
                    _setFilterAction(filter);
                    return ValueValidationResult.Valid;
                }
                validatedValue = inputValue;
                return ValueValidationResult.Invalid;
            }
        }
    }
}

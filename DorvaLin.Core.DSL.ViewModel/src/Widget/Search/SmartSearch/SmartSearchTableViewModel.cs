/*
 * Runs a paged smart search over searchable object types, optionally restricted to one type chosen
 * either from a popup selector or from a type prefix in the typed text. The constructor builds the
 * filter list: an "All" entry with an empty id, then one entry per searchable type name that
 * resolves to a definition. The search text is a validated string registered against SearchTerm,
 * and its validation can split off a type prefix and select the matching filter. Selecting a
 * filter re-runs the search when a term exists, raises change notifications and closes the popup.
 * Picking a result reloads the data object and navigates to open it, with an error dialog on
 * failure.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using VelreRa.Extensions;
using VelreRa.Util;

using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.SmartSearch;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Validation;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.RadialMenu;

using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch
{
    public class SmartSearchTableViewModel : SmartSearchViewModelBase
                                                 <
                                                     SmartSearchTableDefinition
                                                 >
    {
        /// <summary>
        /// Used only when a result is picked, to load the full data object by type and GGUID before
        /// navigating.
        /// </summary>
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IContextItemFactory _contextItemFactory;

        private readonly IPopupViewModelFactory _popupViewModelFactory;

        /// <summary>
        /// Every choice handed to this selector in the constructor is a FilterItem, which the cast
        /// in SelectedFilter and the OfType filter in SetObjectTypeNameFilter rely on.
        /// </summary>
        private readonly
            SelectorViewModel _filterSelector;

        /// <summary>
        /// Holds the most recent popup from ShowChangePopup, so SelectAFilter can close it; stays
        /// null until the popup is first shown.
        /// </summary>
        private PopupViewModel _popup;

        /// <summary>
        /// The cast throws if the selector ever holds a non-FilterItem as its selection; Search
        /// reads this with a null-conditional, so a null selection is tolerated there.
        /// </summary>
        public FilterItem SelectedFilter => (FilterItem)_filterSelector.SelectedItem;

        public ICrossImage SelectedIcon => _filterSelector.SelectedItem.Icon;

        public ValidatedString SearchText { get; }

        public SmartSearchTableViewModel(IMainThreadDispatcher mainThreadDispatcher, ICoreDataObjectFactory coreDataObjectFactory, SmartSearchCaptionFieldHandler captionFieldHandler, SmartSearchDescriptionFieldHandler descriptionFieldHandler, SmartSearchIconFieldHandler iconFieldHandler, IDelayedExecutorFactory delayedExecutorFactory, IDataObjectRepository dataObjectRepository, IContextItemFactory contextItemFactory, IDeviceInfoProvider deviceInfoProvider, IImageProviders imageProviders, IFavorizingHandler favorizingHandler, ISmartSearcher smartSearcher, IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IRadialMenuViewModelFactory radialMenuViewModelFactory)
            : base(mainThreadDispatcher, coreDataObjectFactory, captionFieldHandler, descriptionFieldHandler, iconFieldHandler, delayedExecutorFactory, deviceInfoProvider, imageProviders, favorizingHandler, smartSearcher, radialMenuViewModelFactory, windowManager)
        {
            _dataObjectRepository = dataObjectRepository;
            _contextItemFactory = contextItemFactory;
            _popupViewModelFactory = popupViewModelFactory;

            // The empty id marks "no type restriction": Search checks for a null or empty id and
            // then runs the unfiltered overload.
            var allItem = new FilterItem(
                                         string.Empty,
                                         Strings.All,
                                         CrossImage.FromResource("type_selector_all_type")
                                        );

            // Each searchable type name is resolved through TryGetObjectTypeDefinition, and each
            // resolved definition becomes one filter entry via CreateFilterItems.
            var singleItems = smartSearcher.
                              SearchableObjectTypeNames.
                              SelectByTry<ObjectTypeName, IObjectTypeDefinition>(objectTypeDefinitionRepository.TryGetObjectTypeDefinition).
                              Select(objectTypeDefinition => CreateFilterItems(imageProviders, objectTypeDefinition));

            // The "All" entry is placed first, ahead of the per-type entries in the searcher's
            // order.
            var items = new[] { allItem }.Concat(singleItems).ToList();

            // SelectFilterCommand builds a new command on each access; the selector keeps the
            // instance created here.
            _filterSelector = new SelectorViewModel(SelectFilterCommand, items, allItem);

            // The callback lets validation of typed text change the selected filter when a type
            // prefix is found.
            SearchText = new SmartSearchValidatedSearchText(smartSearcher, SetObjectTypeNameFilter);
            SearchText.RegisterValueProperty(
                                             this,
                                             viewModel
                                                 => viewModel.SearchTerm
                                            );
        }

        /// <summary>
        /// The id is the object type name converted to string; SetObjectTypeNameFilter and Search
        /// cast it back to ObjectTypeName, so this conversion and those casts must stay consistent.
        /// The label is the singular display name and the image comes from the record icon with
        /// default options.
        /// </summary>
        private static FilterItem CreateFilterItems(IImageProviders imageProviders, IObjectTypeDefinition objectTypeDefinition)
        {
            var recordIcon = objectTypeDefinition.Icons.RecordIcon;

            var image = imageProviders.
                            GetIconImage(
                                         recordIcon,
                                         IconImageOptions.Default
                                        );

            var filterItem = new FilterItem(
                                            (string)objectTypeDefinition.ObjectType.Name,
                                            objectTypeDefinition.DisplayNameSingular,
                                            image
                                           );
            return filterItem;
        }

        /// <summary>
        /// A new command is created on every read of this property.
        /// </summary>
        public ICommand FilterChangeCommand => new SimpleCommand(ShowChangePopup);

        private ICommand SelectFilterCommand => new SimpleCommand<FilterItem>(SelectAFilter);

        /// <summary>
        /// Shows the type picker in a popup; choosing an entry selects it and closes the popup.
        /// </summary>
        private void ShowChangePopup()
        {
            // The popup wraps the selector itself with no buttons, so a choice is made only
            // through the selector's command.
            _popup = _popupViewModelFactory.CreateFromWidget(_filterSelector, null, null, Array.Empty<DialogPopupButton>());
            WindowManager.ShowPopup(_popup);
        }

        /// <summary>
        /// Looks up the entry whose id, cast to ObjectTypeName, equals the given name; if no entry
        /// matches, the current selection is left unchanged and nothing else happens.
        /// </summary>
        private void SetObjectTypeNameFilter(ObjectTypeName objectTypeName)
        {
            var filterItem = _filterSelector.Choices.
                                 OfType<FilterItem>().
                                 FirstOrDefault(item => (ObjectTypeName)item.Id == objectTypeName);

            if (filterItem != null)
                SelectAFilter(filterItem);
        }

        private void SelectAFilter(FilterItem filterItem)
        {
            _filterSelector.SelectedItem = filterItem;
            // The search is re-run only for a non-blank term; for example, with a term of "   "
            // the filter changes but no search is executed.
            if (string.IsNullOrWhiteSpace(SearchTerm) == false)
            {
                ExecuteSearchCommand.Execute(null);
            }

            // Both notifications are needed because SelectedFilter and SelectedIcon are computed
            // from the selector and have no setters of their own.
            OnPropertyChanged(nameof(SelectedFilter));
            OnPropertyChanged(
                              nameof(
                                     SelectedIcon
                                    )
                             );
            // When the selection came from a typed prefix rather than the popup, there may be no
            // popup, so the null-conditional skips the call.
            _popup?.Close();
        }

        protected override async Task<SmartSearchResult> Search(CancellationToken cancellationToken)
        {
            // The id is null when nothing is selected and empty for the "All" entry; both lead to
            // the unrestricted search.
            var filterOrNull = SelectedFilter?.Id;
            if (string.IsNullOrEmpty(filterOrNull))
            {
                // Pages are requested with a fixed size of 50, using PageIndexToLoad from the base
                // class.
                return await
                           SmartSearcher.
                               ExecuteSearch(
                                             SearchTerm,
                                             PageIndexToLoad,
                                             50,
                                             cancellationToken
                                            );
            }

            // The id is cast back to an ObjectTypeName and wrapped as a one-element sequence, so
            // the search is limited to exactly that type.
            return await
                       SmartSearcher.
                           ExecuteSearch(
                                         SearchTerm,
                                         PageIndexToLoad,
                                         50,
                                         ((ObjectTypeName)filterOrNull).Yield(),
                                         cancellationToken
                                        );
        }

        protected override void ClearSearch()
        {
            // The base reset runs first; the search text is then set to empty through
            // ValidateAndSet, which routes the new value through Validate.
            base.ClearSearch();

            SearchText.ValidateAndSet(string.Empty);
        }

        /// <summary>
        /// The whole load-and-navigate step runs inside ExecuteWithProgressAsync. Any exception
        /// from loading, building the context item or navigating is caught, and the user sees a
        /// hint dialog instead of the record.
        /// </summary>
        protected override async Task OnDataObjectSelectedAsync(MassDataListItemViewModel item)
        {
            await
                ExecuteWithProgressAsync(
                                         async () =>
                                         {
                                             try
                                             {
                                                 var dataObject = await
                                                                      _dataObjectRepository.
                                                                          GetAsync(
                                                                                   item.Object.ObjectType,
                                                                                   item.Object.GGUID
                                                                                  );

                                                 var contextItem = _contextItemFactory.CreateDataObjectContextItem(dataObject);

                                                 // Opens the record through the
                                                 // "smartdesign.base.OpenRecord" intent, with the
                                                 // loaded object as the context item.
                                                 OwnerForm.
                                                     Navigate(
                                                              new IntentProperty(
                                                                                 "smartdesign.base.OpenRecord"
                                                                                ),
                                                              contextItem
                                                             );
                                             }
                                             catch (Exception)
                                             {
                                                 await
                                                     WindowManager.
                                                         ShowDialogAsync(
                                                                         Strings.DialogHintTitle,
                                                                         Strings.ErrorMessageDataCanNotBeLoaded
                                                                        );
                                             }
                                         }
                                        );
        }

        /// <summary>
        /// A ValidatedString that, when the searcher finds a type prefix in the input, keeps only
        /// the remaining term and reports the type through the callback.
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

            protected override ValueValidationResult Validate(string inputValue, out string validatedValue)
            {
                ObjectTypeName filterOrNull;
                string searchTerm;
                // If no filter can be split off, the input is kept exactly as typed and accepted.
                if (_smartSearcher.TrySplitFilterFromSearchTerm(inputValue, out filterOrNull, out searchTerm) == false)
                {
                    validatedValue = inputValue;

                    return ValueValidationResult.Accepted;
                }

                validatedValue = searchTerm;
                // The filter is applied while Validate is still running, so SelectAFilter, and
                // possibly a search, can run before the cleaned term is returned.
                _setFilterAction(filterOrNull);

                // The cleaned term is reported as Modified, so the caller can tell that a type
                // prefix was split off rather than typed as plain text.
                return ValueValidationResult.Modified;
            }
        }
    }
}

/*
 * Builds and drives a dossier landing list. It looks up a dossier mass-data context item in the
 * incoming context and loads that item's source data object. From these it fills the list with a
 * history entry, one entry per known object type sorted by plural display name, and sometimes a
 * trailing "more elements" entry. Selecting an entry records it in the scroll handler and
 * navigates. When the list is embedded in another form, it opens a read-only form that receives a
 * cloned context item and a DossierListFormParameter; when it is the root widget of its own form,
 * it opens a table with a context item built for the chosen object type. Initialize must run
 * before LoadInitialAsync, because loading uses the scroll handler and the visibility token
 * created there, and OnUnload detaches the event handlers that loading attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Layout;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.List.Scrolling;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.OpenSqlFilter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List.DossierList
{
    /// <summary>
    /// This class represents the ViewModel to the DossierList.
    /// </summary>
    public class DossierListViewModel : WidgetViewModel<IDossierListDefinition>, IMassDataListViewModel, IEmbeddedListViewModel, IMassDataContextItemViewerViewModel
    {
        /// <summary>
        /// Services injected by the constructor and used later for commands, layout, type lookups,
        /// icons, navigation, context item creation and server feature checks; none of them is
        /// null-checked here.
        /// </summary>
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IWindowManager _windowManager;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IImageProviders _imageProviders;
        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly INavigationService _navigationService;
        private readonly IContextItemFactory _contextItemFactory;
        private readonly IServerFeatureSet _serverFeatureSet;

        private string _caption;
        /// <summary>
        /// Stays null until LoadInitialAsync finds a dossier context item, so both IsVisible and
        /// the scroll handler must cope with a missing collection.
        /// </summary>
        private ObservableCollection<MassDataListItemViewModel> _items;
        /// <summary>
        /// Created in Initialize; it reads Items through a lambda, so it always sees the collection
        /// currently assigned rather than the one present at creation.
        /// </summary>
        private PreselectItemScrollHandler _scrollHandler;
        /// <summary>
        /// Set by LoadInitialAsync, left null when no matching item exists, and cleared again in
        /// OnUnload after its events are detached.
        /// </summary>
        private IDossierMassDataContextItem _contextItem;
        /// <summary>
        /// Token for IsVisible in the visibility aggregator; the Items setter reevaluates it so
        /// embedded lists appear or hide as entries arrive.
        /// </summary>
        private Framework.Condition.IConditionToken _visibilityConditionToken;
        /// <summary>
        /// Loaded once from the context item; it supplies the history icon, the source of link
        /// context items and the identity used in the dossier query filter.
        /// </summary>
        private ICoreDataObject _sourceCoreDataObject;
        /// <summary>
        /// Last selected entry; OnDossierTypeChanged navigates to it again, and it is set to null
        /// whenever the selection is cleared.
        /// </summary>
        private DossierListItemViewModel _selectedItem;
        #region Properties

        /// <summary>
        /// Gets the caption of the list.
        /// </summary>
        public string Caption
        {
            get { return _caption; }
            private set
            {
                // Skips PropertyChanged when the caption is unchanged, for example when a section
                // change keeps the same caption.
                if (value == _caption)
                {
                    return;
                }
                _caption = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the list items.
        /// </summary>
        public ObservableCollection<MassDataListItemViewModel> Items
        {
            get { return _items; }
            private set
            {
                // There is no equality check here, so every assignment raises PropertyChanged and
                // reevaluates visibility.
                _items = value;
                OnPropertyChanged();

                // Initialize must have run before the first assignment, because the token is only
                // created there.
                _visibilityConditionToken.Reevaluate();
            }
        }

        /// <summary>
        /// Gets the select item command.
        /// </summary>
        public IAsyncCommand ItemSelected => new AsyncCommand<MassDataListItemViewModel>(OnItemSelected);
        /// <summary>
        /// Exposes the preselect handler through its interface so the view can scroll to and
        /// highlight the selected entry.
        /// </summary>
        public IScrollHandler ScrollHandler => _scrollHandler;

        /// <summary>
        /// Gets the Task Menu command.
        /// </summary>
        public IAsyncCommand OpenRadialMenuCommand { get; }


        /// <inheritdoc />
        public bool KeepSelectionHighlighted => true;
        /// <inheritdoc />
        public ICommand SelectSectionCommand { get; private set; }
        /// <inheritdoc />
        public CommandActionButtonViewModel ActionButton { get; }
        /// <inheritdoc />
        public MassDataMessage Message { get; }

        /// <inheritdoc />
        IMassDataContextItem IMassDataContextItemViewerViewModel.ContextItem => _contextItem;

        /// <inheritdoc />
        public bool IsDossierListForm => OwnerForm?.RootWidget == this;

        /// <summary>
        /// Side-by-side layout requires both conditions: the list must be the form's root widget
        /// and the current display class must allow more than one column.
        /// </summary>
        private bool MultiColumnLayout => IsDossierListForm && _windowManager.CurrentDisplayClass.GetAllowedColumnCount() > 1;

        /// <summary>
        /// Embedded lists reserve one of the ItemsShown rows for the history entry; for example,
        /// ItemsShown 5 allows 4 object types. A null value means no limit in the root form.
        /// </summary>
        private int? NumberOfTypesToShow => IsDossierListForm ? default(int?) : Definition.ItemsShown - 1;
        #endregion

        public DossierListViewModel(
            ICommandHandlerFactory commandHandlerFactory,
            IWindowManager windowManager,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            INavigationDecisionService navigationDecisionService,
            INavigationService navigationService,
            IContextItemFactory contextItemFactory,
            IServerFeatureSet serverFeatureSet)
        {
            // The constructor only stores dependencies; all setup happens in Initialize and
            // LoadInitialAsync.
            _commandHandlerFactory = commandHandlerFactory;
            _windowManager = windowManager;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _imageProviders = imageProviders;
            _navigationDecisionService = navigationDecisionService;
            _navigationService = navigationService;
            _contextItemFactory = contextItemFactory;
            _serverFeatureSet = serverFeatureSet;
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            base.Initialize();

            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(IsVisible, false);
            // The lambda defers reading Items, which is still null at this point.
            _scrollHandler = new PreselectItemScrollHandler(() => Items);
        }

        /// <inheritdoc />
        public override async Task LoadInitialAsync(IContext context)
        {
            await base.LoadInitialAsync(context);

            // See whether we have the dossier context item we need
            _contextItem = GetDossierContextItem(context);
            // Without a dossier context item, nothing is subscribed and Items stays null, so an
            // embedded list reports itself invisible.
            if (_contextItem == null)
            {
                return;
            }

            _contextItem.DossierTypeChanged += OnDossierTypeChanged;

            // The source object must be available before CreateItems runs, because the history
            // entry's icon and later navigation read it.
            _sourceCoreDataObject = await _contextItem.GetSourceAsync();

            // Sections are set up before the caption, because UpdateCaption reads CurrentSection.
            InitializeSections();
            UpdateCaption();
            // CreateItems is a lazy iterator; the ObservableCollection constructor enumerates it
            // fully, and the setter then reevaluates visibility.
            Items = new ObservableCollection<MassDataListItemViewModel>(CreateItems());
            _scrollHandler.OnInitialLoadingDone();

            var dossierListFormParameter = OwnerForm?.Parameters.GetParameter<DossierListFormParameter>();
            // With no form parameter, as in an embedded list, the target defaults to the dossier
            // history entry.
            var target = dossierListFormParameter?.NavigationTarget ?? DossierListNavigationTarget.ShowDossierRecords;

            // Select / Show landing page (if not in touch pad view)
            if (IsDossierListForm && (MultiColumnLayout || target != DossierListNavigationTarget.ShowObjectTypeSelectionList))
            {
                // For ShowLinkedRecordsOfType this picks the entry with the requested object type;
                // otherwise it picks the history entry. A root form in single-column layout asked
                // for ShowObjectTypeSelectionList skips this block and selects nothing. If no
                // entry matches, SelectItem(null) clears the selection instead of navigating.
                var firstItemToNavigate = Items.OfType<DossierListItemViewModel>().FirstOrDefault(item =>
                {
                    if (target == DossierListNavigationTarget.ShowLinkedRecordsOfType)
                    {
                        return item.NavigationTarget == DossierListNavigationTarget.ShowLinkedRecordsOfType &&
                               item.ObjectType == dossierListFormParameter?.ObjectType;
                    }
                    else
                    {
                        return item.NavigationTarget == DossierListNavigationTarget.ShowDossierRecords;
                    }
                });
                SelectItem(firstItemToNavigate);
            }
        }

        private IDossierMassDataContextItem GetDossierContextItem(IContext context)
        {
            // A named data source selects a specific context item, and an empty name falls back to
            // the context's primary item. The cast assumes DataSource is a ContextItemProperty
            // whenever it is not null.
            var contextItemName = ((ContextItemProperty) Definition.DataSource)?.ContextItemName;
            if (string.IsNullOrEmpty(contextItemName))
            {
                if (context.TryGetPrimary(out IDossierMassDataContextItem item))
                {
                    return item;
                }
            }
            else
            {
                if (context.TryGet(contextItemName, out IDossierMassDataContextItem item))
                {
                    return item;
                }
            }

            return null;
        }

        private void InitializeSections()
        {
            var sections = _contextItem.AvailableSections;
            // With zero or one section, or none reported at all, nothing can be switched, so
            // SelectSectionCommand stays null and section changes are not observed.
            if ((sections?.Count() ?? 0) <= 1)
            {
                // There aren't more sections to select
                return;
            }

            _contextItem.SectionChanged += OnSectionChanged;
            SelectSectionCommand = new AsyncCommand(OnSelectSectionAsync);
        }

        private void OnSectionChanged(object sender, EventArgs eventArgs)
        {
            UpdateCaption();
        }

        private void UpdateCaption()
        {
            // The root form always shows the definition's caption; an embedded list prefers the
            // current section's caption and falls back to the definition's caption.
            if (IsDossierListForm)
            {
                Caption = Definition.Caption.Value;
                return;
            }

            Caption = _contextItem.CurrentSection?.Caption ?? Definition.Caption.Value;
        }

        private async Task OnSelectSectionAsync()
        {
            // Runs the internal section-change command once, passing this list and its form as the
            // execution context.
            await _commandHandlerFactory.ExecuteOnceAsync("dorvalin.internal.change_massdata_section", new FormCommandExecutionContext(OwnerForm, this));
        }

        private IEnumerable<MassDataListItemViewModel> CreateItems()
        {
            // The history entry is always first and uses the history view icon of the source
            // object's type.
            var dossierHistoryItem = new DossierListItemViewModel(
                DossierListNavigationTarget.ShowDossierRecords,
                Strings.DossierCaption,
                _imageProviders.GetIconImage(
                    _sourceCoreDataObject.ObjectTypeDefinition.Icons.ViewKindIcon(ViewKinds.History),
                    IconImageOptions.Default));
            yield return dossierHistoryItem;

            // The result is materialized so its length is known both for the cap and for deciding
            // whether a "more" entry is needed.
            var objectTypeDefinitions = GetObjectTypeDefinitions(_contextItem.AvailableFilterObjectTypes).ToArray();

            foreach (var objectTypeDefinition in objectTypeDefinitions.Take(NumberOfTypesToShow ?? objectTypeDefinitions.Length))
            {
                yield return CreateObjectTypeItem(objectTypeDefinition);
            }

            // Example: an embedded list with ItemsShown 4 and 5 object types yields history, 3
            // types and a "more" entry; with 3 types it yields history and all 3, and no "more"
            // entry, because 3 <= 3.
            if (IsDossierListForm || NumberOfTypesToShow == null || objectTypeDefinitions.Length <= NumberOfTypesToShow)
            {
                yield break;
            }

            // Not all items are added, navigate to an extended list
            yield return new DossierListItemViewModel(
                DossierListNavigationTarget.ShowObjectTypeSelectionList,
                Strings.ListExtendedItemCaptionMoreElements,
                navigatesForward: true);
        }

        private IEnumerable<IObjectTypeDefinition> GetObjectTypeDefinitions(IEnumerable<ObjectType> objectTypes)
        {
            // Object types are mapped through TryGetObjectTypeDefinition and then sorted ascending
            // by plural display name.
            return from definition in objectTypes.SelectByTry<ObjectType, IObjectTypeDefinition>(TryGetObjectTypeDefinition)
                   orderby definition.DisplayNamePlural ascending
                   select definition;
        }

        private bool TryGetObjectTypeDefinition(ObjectType objectType, out IObjectTypeDefinition objectTypeDefinition)
        {
            return _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out objectTypeDefinition);
        }

        private DossierListItemViewModel CreateObjectTypeItem(IObjectTypeDefinition objectTypeDefinition)
        {
            var caption = objectTypeDefinition.DisplayNamePlural;
            // If the plural display name is empty, the caption falls back to the object type's
            // name.
            if (string.IsNullOrEmpty(caption))
            {
                caption = (string) objectTypeDefinition.ObjectType.Name;
            }
            return new DossierListItemViewModel(
                DossierListNavigationTarget.ShowLinkedRecordsOfType,
                caption,
                _imageProviders.GetIconImage(objectTypeDefinition.Icons.RecordIcon, IconImageOptions.Default),
                objectTypeDefinition.ObjectType);
        }

        /// <summary>
        /// Re-navigation only matters in multi-column layout, where the opened table is shown
        /// beside the list; in single-column layout the change is ignored here.
        /// </summary>
        private void OnDossierTypeChanged(object sender, EventArgs eventArgs)
        {
            if (MultiColumnLayout)
            {
                Navigate(_selectedItem);
            }
        }

        private Task OnItemSelected(MassDataListItemViewModel itemViewModel)
        {
            // Entries that are not DossierListItemViewModel become null through the cast, which
            // clears the selection rather than navigating.
            SelectItem(itemViewModel as DossierListItemViewModel);
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public override void OnShownAgain()
        {
            base.OnShownAgain();

            // In single-column layout, returning to the list clears the highlight and the
            // remembered entry; in multi-column layout the selection stays as it is.
            if (!MultiColumnLayout)
            {
                SelectItem(null);
            }
        }

        private void SelectItem(DossierListItemViewModel itemViewModel)
        {
            // The entry is stored before the null check, so clearing the selection also forgets
            // the entry used by OnDossierTypeChanged.
            _selectedItem = itemViewModel;

            if (itemViewModel == null)
            {
                _scrollHandler.ClearSelectedItem();
                return;
            }

            _scrollHandler.SetSelectedItem(itemViewModel);

            Navigate(itemViewModel);
        }

        private void Navigate(DossierListItemViewModel itemViewModel)
        {
            if (itemViewModel == null)
            {
                return;
            }

            Navigate(itemViewModel.NavigationTarget, itemViewModel.ObjectType);
        }

        private void Navigate(DossierListNavigationTarget target, ObjectType objectType = null)
        {
            // An embedded list opens a dossier list form for the chosen target; a list that is its
            // form's root widget opens the matching table directly.
            if (!IsDossierListForm)
            {
                NavigateToDossierList(target, objectType);
                return;
            }

            NavigateToTable(target, objectType);
        }

        private void NavigateToDossierList(DossierListNavigationTarget target, ObjectType objectType)
        {
            var intentProperty = new IntentProperty("smartdesign.base.ShowTable", FormState.Read);

            // The cloned context item becomes the main exported context of the new form. The
            // DossierListFormParameter carries the target and object type, which that form's
            // LoadInitialAsync reads to preselect an entry.
            OwnerForm?.Navigate(
                intentProperty,
                new NavigationOptions()
                    .WithExportedContext(exportedContext => exportedContext.ExportMain(_contextItem.Clone()))
                    .WithFormParameters(formParameters => formParameters.WithParameter(new DossierListFormParameter(target, objectType))));
        }

        private void NavigateToTable(DossierListNavigationTarget target, ObjectType objectType)
        {
            // An InvalidNavigationException thrown while creating or performing the request is
            // swallowed, so the entry stays selected but no table opens.
            try
            {
                var intentProperty = new IntentProperty("smartdesign.base.ShowTable", null, null, 1);
                var request = _navigationDecisionService.CreateNavigationRequest(
                    OwnerForm,
                    intentProperty,
                    "smartdesign.base.Table",
                    new NavigationOptions()
                        .WithExportedContext(exportedContext => exportedContext.ExportMain(CreateContextItem(objectType)))
                        .WithFormParameters(parameters =>
                        {
                            // Only the history table gets an explicit dossier title; object type
                            // tables receive no title parameter here.
                            if (target == DossierListNavigationTarget.ShowDossierRecords)
                            {
                                parameters.WithParameter(new TitleFormParameter(Strings.DossierCaption));
                            }
                        }));

                _navigationService.Navigate(request);
            }
            catch (InvalidNavigationException)
            {
            }
        }

        private IContextItem CreateContextItem(ObjectType objectType)
        {
            // A null object type comes from the history entry and reuses a clone of the dossier
            // context item itself.
            if (objectType == null)
            {
                return _contextItem.Clone();
            }

            ContextItemDefinition definition;
            // The overall and corporate group address dossiers query the target type with a
            // dossier filter across all accessible teams; every other dossier type uses a link
            // context item from the source object to the target type.
            if (_contextItem.DossierType == DossierType.AddressOverall || _contextItem.DossierType == DossierType.AddressCorporateGroup)
            {
                definition = new DataObjectMassDataContextItemDefinition(objectType)
                {
                    Query = new ContextItemQueryDefinition(new Query
                    {
                        Filter = CreateDossierQueryFilter(objectType),
                        TeamFilter = TeamFilter.CreateAllAccessible(objectType.Name)
                    })
                };
            }
            else
            {
                definition = new LinkMassDataContextItemDefinition
                {
                    SourceObjectType = _sourceCoreDataObject.ObjectType,
                    TargetObjectType = objectType,
                };
                // The definition is cast back to the link type so the factory returns a
                // LinkMassDataContextItem that can be given its data source.
                var linkContextItem = _contextItemFactory.CreateContextItem<LinkMassDataContextItem>((LinkMassDataContextItemDefinition) definition);
                linkContextItem.InitializeDataObjectSource(new CoreDataObjectReference(_sourceCoreDataObject));
                // Link attributes are switched off for these items before the item is returned.
                linkContextItem.NeedsLinkAttributes = false;
                return linkContextItem;
            }

            return _contextItemFactory.CreateContextItem(definition);
        }

        private IQueryFilter CreateDossierQueryFilter(ObjectType objectType)
        {
            // Without server support for the dossier filter, a ContradictionFilter is returned
            // instead of the dossier node.
            if (!_serverFeatureSet.IsInDossierQueryFilter.IsAvailable)
            {
                return new ContradictionFilter();
            }

            string dossierType;
            // The overall and corporate group types map to their own keywords; any other dossier
            // type maps to RECORD.
            switch (_contextItem.DossierType)
            {
                case DossierType.AddressOverall:
                    dossierType = "OVERALL";
                    break;
                case DossierType.AddressCorporateGroup:
                    dossierType = "CORPORATEGROUP";
                    break;
                default:
                    dossierType = "RECORD";
                    break;
            }

            // The node combines the dossier keyword, the target type name, and the source object's
            // type name and GGUID.
            return new OpenSqlIsInDossierNode(
                dossierType,
                objectType.Name,
                _sourceCoreDataObject.ObjectTypeName,
                _sourceCoreDataObject.GGUID);
        }

        private bool IsVisible()
        {
            // An embedded list is visible only when it has at least one entry; a null Items before
            // loading counts as hidden. The root form is always visible.
            if (!IsDossierListForm)
            {
                return Items?.Any() ?? false;
            }
            return true;
        }

        /// <inheritdoc />
        public override void OnUnload()
        {
            // The check covers LoadInitialAsync returning early; removing the SectionChanged
            // handler is harmless even when it was never added.
            if (_contextItem != null)
            {
                _contextItem.SectionChanged -= OnSectionChanged;
                _contextItem.DossierTypeChanged -= OnDossierTypeChanged;
                _contextItem = null;
            }

            base.OnUnload();
        }

        /// <summary>
        /// This represent a menu item in the list of the landing page
        /// </summary>
        private class DossierListItemViewModel : MassDataListItemViewModel
        {
            /// <summary>
            /// Tells Navigate which target to open; ObjectType is null for the history entry and
            /// the "more" entry.
            /// </summary>
            public DossierListNavigationTarget NavigationTarget { get; }

            public ObjectType ObjectType { get; }

            public override string Caption { get; }

            /// <summary>
            /// Entries show a caption only, so the description is always empty.
            /// </summary>
            public override string Description => string.Empty;

            /// <summary>
            /// The icon is optional; the "more" entry passes none and sets navigatesForward to mark
            /// that it leads to another list.
            /// </summary>
            public DossierListItemViewModel(DossierListNavigationTarget target, string caption, Framework.Common.Imaging.ICrossImage icon = null, ObjectType objectType = null, bool navigatesForward = false)
                : base(null, null, null, navigatesForward)
            {
                NavigationTarget = target;
                Caption = caption;
                Icon = icon;
                ObjectType = objectType;
            }
        }
    }
}

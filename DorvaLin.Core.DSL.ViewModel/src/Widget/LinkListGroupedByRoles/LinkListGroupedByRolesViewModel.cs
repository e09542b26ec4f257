/*
 * A widget view model that lists the links from a source data object to objects of one type, with
 * one child list per link role, and lets the user add, edit or remove those links. ApplyContext
 * resolves the context item and works out the roles, which are filtered by the blacklist
 * repository and sorted by caption. It then creates one LinkListByRoleViewModel per role and loads
 * the linked data. Link change events, mass data changes and source replacement all rebuild
 * _linkedDataObjects under a one-slot semaphore and then push the result into every child list.
 * Adding or removing links edits the source, cloned for editing when needed, and saves it through
 * the repository unless the form is in edit mode.
 */
using System;
using JetBrains.Annotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Logging;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Editing;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Linking.LinkedData;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles
{
    public partial class LinkListGroupedByRolesViewModel : CompositeWidgetViewModel<ILinkListGroupedByRolesDefinition>
    {
        /// <summary>
        /// Shared by all instances; used for invalid context set-up, failed navigation and failed
        /// saves.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<LinkListGroupedByRolesViewModel>();

        private readonly IAvailabilitySet _availabilitySet;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly INavigationService _navigationService;
        private readonly IWindowManager _windowManager;
        private readonly ILinkSearchNavigationFactory _linkSearchNavigationFactory;
        private readonly IRecordNavigationFactory _recordNavigationFactory;
        private readonly ILinkListGroupedByRolesBlacklistRepository _linkListGroupedByRolesBlacklistRepository;
        private readonly IImageProviders _imageProviders;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDataObjectRepository _dataObjectRepository;

        /// <summary>
        /// Initial count 1, so only one update of _linkedDataObjects runs at a time.
        /// StartUpdateAsync takes the slot and FinishUpdate releases it, so every StartUpdateAsync
        /// must be paired with a FinishUpdate; the update methods do this in finally blocks.
        /// </summary>
        private readonly SemaphoreSlim _updateSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Created only in edit mode, holding the definition's empty-list message;
        /// ReevaluateVisibility shows it only while no child list has items.
        /// </summary>
        private MessageViewModel _messageViewModel;
        /// <summary>
        /// Token for the IsVisible condition registered in Initialize; ReevaluateVisibility calls
        /// Reevaluate on it after the list content changes.
        /// </summary>
        private IConditionToken _visibilityConditionToken;
        /// <summary>
        /// Starts empty, so IsVisible returns false until InitializeRoles has run.
        /// </summary>
        private LinkListTargetRole[] _targetRoles = Array.Empty<LinkListTargetRole>();
        /// <summary>
        /// True when the target type has no attributed link definitions and only the general link
        /// definition is used; InitializeSourceAsync then keeps the add icon hidden.
        /// </summary>
        private bool _isFallbackTargetRoles;
        /// <summary>
        /// One entry per element of _targetRoles, in the same order; AddSections clears and refills
        /// it.
        /// </summary>
        private readonly List<LinkListByRoleViewModel> _listViewModels = new List<LinkListByRoleViewModel>();
        /// <summary>
        /// Kept so that OnNewTargetRoleSelectedAsync can close the selector once a role is chosen.
        /// </summary>
        private PopupViewModel _linkAttributeSelectorPopup;
        /// <summary>
        /// Set in ApplyContext and true only when the source object is equivalent to the primary
        /// context item's data object. It decides which events are subscribed, whether any role can
        /// be editable, and whether child lists get remove and edit callbacks.
        /// </summary>
        private bool _linkSourceIsPrimaryDataObject;
        private ICoreDataObject _linkSourceCoreDataObject;
        private IContextItemWithDataObjectSource _linkSourceContextItem;
        /// <summary>
        /// Holds the linked mass data and supplies the target object type, source object type, link
        /// query descriptions and summary configuration used throughout.
        /// </summary>
        private IMassDataContextItemWithLinkedData _linkMassDataContextItem;
        /// <summary>
        /// The linked objects shown by the child lists. Update methods always replace it with a new
        /// array rather than changing it in place; it is null until the first load.
        /// </summary>
        private IReadOnlyList<ILinkedCoreDataObject> _linkedDataObjects;
        /// <summary>
        /// Query taken from the optional search filter context item and passed to the link search;
        /// null when none is configured or found.
        /// </summary>
        private Query _linkSearchQueryFilter;

        /// <summary>
        /// Overridden to false; whether this widget is shown is decided by the IsVisible condition
        /// instead.
        /// </summary>
        protected override bool HideWhenAllChildrenAreHidden => false;

        /// <summary>
        /// A new SimpleCommand is created on each read of this property.
        /// </summary>
        public ICommand AddIconCommand =>
            new SimpleCommand(OpenNewTargetRoleSelector);

        public ICrossImage AddIcon { get; } =
            CrossImage.FromResource("command_new");

        private bool _addIconVisible;

        /// <summary>
        /// The setter raises the change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool AddIconVisible
        {
            get => _addIconVisible;
            private set
            {
                _addIconVisible = value;
                OnPropertyChanged(nameof(AddIconVisible));
            }
        }

        /// <summary>
        /// Null when Definition is null; also used as the title of the role selector popup.
        /// </summary>
        public string Caption => (string)Definition?.Caption;

        public LinkListGroupedByRolesViewModel(
            [NotNull] IAvailabilitySet availabilitySet,
            [NotNull] IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            [NotNull] IMainThreadDispatcher mainThreadDispatcher,
            [NotNull] IPopupViewModelFactory popupViewModelFactory,
            [NotNull] INavigationService navigationService,
            [NotNull] IWindowManager windowManager,
            [NotNull] ILinkSearchNavigationFactory linkSearchNavigationFactory,
            [NotNull] IRecordNavigationFactory recordNavigationFactory,
            [NotNull] ILinkListGroupedByRolesBlacklistRepository linkListGroupedByRolesBlacklistRepository,
            [NotNull] IImageProviders imageProviders,
            [NotNull] IRadialMenuViewModelFactory radialMenuViewModelFactory,
            [NotNull] ICoreDataObjectFactory coreDataObjectFactory,
            [NotNull] IDataObjectRepository dataObjectRepository)
        {
            _availabilitySet = availabilitySet;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _mainThreadDispatcher = mainThreadDispatcher;
            _popupViewModelFactory = popupViewModelFactory;
            _navigationService = navigationService;
            _windowManager = windowManager;
            _linkSearchNavigationFactory = linkSearchNavigationFactory;
            _recordNavigationFactory = recordNavigationFactory;
            _linkListGroupedByRolesBlacklistRepository = linkListGroupedByRolesBlacklistRepository;
            _imageProviders = imageProviders;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dataObjectRepository = dataObjectRepository;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Registered after base initialization; the returned token is kept so that visibility
            // can be rechecked after each update.
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(IsVisible);
        }

        [ItemCanBeNull]
        public override async Task ApplyContext([NotNull] IContext context)
        {
            await base.ApplyContext(context);

            // If the data source's context item cannot be resolved, set-up only logs and stops.
            // _linkSourceCoreDataObject then stays null, so IsVisible returns false.
            if (!context.TryGetItemOrPrimary<IContextItem>(Definition.DataSource?.ContextItemName, out var contextItem))
            {
                Logger.Error($"Target context item reference {contextItem} is not valid.");
                return;
            }

            // The same context item must provide both linked mass data and a data object source;
            // if either cast fails, set-up stops.
            _linkMassDataContextItem = contextItem as IMassDataContextItemWithLinkedData;
            _linkSourceContextItem = contextItem as IContextItemWithDataObjectSource;

            if (_linkMassDataContextItem is null || _linkSourceContextItem is null)
            {
                Logger.Error("Target context item is not valid for this widget.");
                return;
            }

            _linkSourceCoreDataObject = await _linkSourceContextItem.GetSourceAsync();
            // Example: when the form's primary record is the source whose links are listed, this
            // is true and roles may be editable. When the source comes from another context item
            // that does not match the primary object, it is false and the child lists get no
            // remove or edit callbacks.
            _linkSourceIsPrimaryDataObject = _linkSourceCoreDataObject != null
                && context.TryGetPrimary(out IContextItemWithDataObject primaryContextItem)
                && primaryContextItem.DataObject != null
                && primaryContextItem.DataObject.IsEquivalentTo(_linkSourceCoreDataObject);

            // The target object type must be set and known to the repository; the resolved
            // definition itself is not used.
            if (_linkMassDataContextItem.ObjectType is null
                || !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(
                    _linkMassDataContextItem.ObjectType,
                    out _))
            {
                Logger.Error("Target context item has an invalid object type.");
                return;
            }

            if (Mode == FormState.Edit)
            {
                // Added before the role sections are created.
                _messageViewModel = new MessageViewModel {Message = Definition?.EmptyListMessage};
                AddChildWidget(_messageViewModel);
            }

            InitializeLinkSearchQueryFilter(context);

            // With a primary source, edit mode follows single link changes so that unsaved edits
            // show up directly, while view mode follows data object changes to trigger change
            // detection. Any other source only follows replacement of the source object.
            if (_linkSourceIsPrimaryDataObject)
            {
                if (Mode == FormState.Edit)
                {
                    _linkSourceCoreDataObject.Links.LinkChanged += OnLinkChanged;
                }
                else
                {
                    _linkSourceCoreDataObject.Changed += OnDataObjectChanged;
                }
            }
            else
            {
                _linkSourceContextItem.SourceReplaced += OnSourceReplaced;
            }

            // Sets NeedsLinkAttributes to true only when it has no value yet; an explicit false is
            // kept.
            _linkMassDataContextItem.NeedsLinkAttributes ??= true;

            // Roles and child lists must exist before InitializeSourceAsync, which checks the
            // addable roles and fills those lists.
            InitializeRoles();

            await InitializeSourceAsync();

            // Subscribed only after the first load has been applied.
            _linkMassDataContextItem.MassDataChanged += OnLinkMassDataChanged;
        }

        /// <summary>
        /// Leaves the filter null when no context item name is configured, or when no item of that
        /// name implements IMassDataContextItemWithQuery.
        /// </summary>
        private void InitializeLinkSearchQueryFilter([NotNull] IContext context)
        {
            _linkSearchQueryFilter = null;

            var linkSearchFilterContextItem = Definition?.SearchFilter?.ContextItemName;
            if (string.IsNullOrEmpty(linkSearchFilterContextItem))
            {
                return;
            }

            if (!context.TryGet(linkSearchFilterContextItem, out IMassDataContextItemWithQuery massDataContextItem))
            {
                return;
            }

            _linkSearchQueryFilter = massDataContextItem.Query;
        }

        private void InitializeRoles()
        {
            var (linkDefinitions, targetRolesAreFallback) = GatherLinkRoles();
            // Sorted by caption using culture-aware, case-insensitive comparison. Example:
            // captions "beta" and "Alpha" give the order Alpha, beta. ToArray also forces the lazy
            // filtering from GatherVisibleLinkDefinitions and CreateTargetRoles to run here.
            _targetRoles = linkDefinitions.OrderBy(linkRoleViewModel => linkRoleViewModel.Caption, StringComparer.CurrentCultureIgnoreCase)
                .ToArray();
            _isFallbackTargetRoles = targetRolesAreFallback;

            AddSections();
        }

        public override async Task ReloadAsync()
        {
            await base.ReloadAsync();

            // ReSharper disable once InvertIf
            if (_linkMassDataContextItem != null)
            {
                // Skipped when no mass data context item has been assigned.
                await _linkMassDataContextItem.LoadAsync();
            }
        }

        private bool IsVisible()
        {
            // Hidden while there is no source object.
            if (_linkSourceCoreDataObject == null)
            {
                return false;
            }

            // Hidden when no role survived the blacklist filtering.
            if (_targetRoles is null || !_targetRoles.Any())
            {
                return false;
            }

            // With a source and roles, the widget is always shown in edit mode. Otherwise it is
            // shown when any list has items or auto-hide is disabled.
            return Mode == FormState.Edit ||
                HasItems() ||
                Definition.AutoHide == AutoHideMode.DISABLED;
        }

        /// <summary>
        /// True when at least one child list has a non-null, non-empty item list.
        /// </summary>
        private bool HasItems() => _listViewModels.Any(list => list.Items != null && list.Items.Any());

        private void ReevaluateVisibility()
        {
            // Runs through the main thread dispatcher because it changes view state.
            _mainThreadDispatcher.Invoke(() =>
            {
                if (_messageViewModel != null)
                {
                    _messageViewModel.Visibility = !HasItems();
                }

                _visibilityConditionToken?.Reevaluate();
            });
        }

        /// <summary>
        /// Combines the filtered definitions with the fallback flag from GetLinkDefinitions.
        /// </summary>
        private (IEnumerable<LinkListTargetRole> LinkRoles, bool TargetRolesAreFallback) GatherLinkRoles()
        {
            var (linkDefinitions, targetRolesAreFallback) = GatherVisibleLinkDefinitions();
            return (CreateTargetRoles(linkDefinitions), targetRolesAreFallback);
        }

        private (IEnumerable<ICoreAttributedLinkDefinition> LinkDefinitions, bool TargetRolesAreFallback) GatherVisibleLinkDefinitions()
        {
            var (linkDefinitions, targetRolesAreFallback) = GetLinkDefinitions();
            var excludedLinkAttributes = GatherExcludedLinkAttributes();
            // Definitions whose attribute is in the hidden set are dropped; matching ignores case
            // because the set uses OrdinalIgnoreCase. The Where is lazy and runs when the result
            // is enumerated.
            return (
                linkDefinitions.Where(definition => !excludedLinkAttributes.Contains(definition.Attribute)),
                targetRolesAreFallback);
        }

        private IEnumerable<LinkListTargetRole> CreateTargetRoles([NotNull] IEnumerable<ICoreAttributedLinkDefinition> linkDefinitions)
        {
            // As an iterator, this method builds these sets only when enumeration starts.
            var readOnlyLinkAttributes = GatherReadOnlyLinkAttributes();
            var alwaysEditableLinkAttributes = GatherAlwaysEditableLinkAttributes();

            foreach (var linkDefinition in linkDefinitions)
            {
                // A role is editable only with a primary source and an attribute that is not
                // read-only. Beyond that, the attribute must be always-editable, or neither the
                // definition nor its reverse (if one exists) may have field dependencies. Example:
                // a primary source, an unlisted attribute, and a definition without dependencies
                // whose reverse has dependencies gives false.
                var editable = _linkSourceIsPrimaryDataObject
                    && !readOnlyLinkAttributes.Contains(linkDefinition.Attribute)
                    && (alwaysEditableLinkAttributes.Contains(linkDefinition.Attribute)
                        || (_linkSourceCoreDataObject.Links.TryReverseLinkDefinition(linkDefinition, out var reverseLinkDefinition)
                            ? !linkDefinition.HasFieldDependencies && !reverseLinkDefinition.HasFieldDependencies
                            : !linkDefinition.HasFieldDependencies));

                yield return new LinkListTargetRole(linkDefinition, editable);
            }
        }

        private (IEnumerable<ICoreAttributedLinkDefinition> LinkDefinitions, bool TargetRolesAreFallback) GetLinkDefinitions()
        {
            var linkQueryDescriptions = _linkMassDataContextItem.LinkQueryDescriptions;
            // Without a source object, a new object of the source type is created for editing,
            // only to read its link definitions.
            var sourceCoreDataObject = _linkSourceCoreDataObject ?? _coreDataObjectFactory.CreateNewForEditing(_linkMassDataContextItem.SourceObjectType);

            // With link query descriptions, only the definitions resolved from them are used and
            // the fallback flag is false.
            if (linkQueryDescriptions != null && linkQueryDescriptions.Any())
            {
                var linkDefinitions = sourceCoreDataObject.Links
                    .ResolveAttributedLinkDefinitions(_linkMassDataContextItem.ObjectType, linkQueryDescriptions);
                return (linkDefinitions, false);
            }

            // Otherwise all attributed definitions for the target type are used. If there are
            // none, the general link definition alone is returned with the fallback flag true.
            var allLinkDefinitions = sourceCoreDataObject.Links.GetAllAttributedLinkDefinitions(_linkMassDataContextItem.ObjectType).ToArray();
            return allLinkDefinitions.Any()
                ? (allLinkDefinitions, false)
                : (sourceCoreDataObject.Links.GeneralLinkDefinition.Yield(), true);
        }

        /// <summary>
        /// The hidden, read-only and always-editable sets all come from the blacklist repository
        /// for the same source/target type pair and compare attributes without regard to case.
        /// </summary>
        private ISet<string> GatherExcludedLinkAttributes() => new HashSet<string>(
            _linkListGroupedByRolesBlacklistRepository.GetHiddenLinkAttributes(
                _linkMassDataContextItem.SourceObjectType,
                _linkMassDataContextItem.ObjectType),
            StringComparer.OrdinalIgnoreCase);

        private ISet<string> GatherReadOnlyLinkAttributes() => new HashSet<string>(
            _linkListGroupedByRolesBlacklistRepository.GetReadOnlyLinkAttributes(
                _linkMassDataContextItem.SourceObjectType,
                _linkMassDataContextItem.ObjectType),
            StringComparer.OrdinalIgnoreCase);

        private ISet<string> GatherAlwaysEditableLinkAttributes() => new HashSet<string>(
            _linkListGroupedByRolesBlacklistRepository.GetAlwaysEditableLinkAttributes(
                _linkMassDataContextItem.SourceObjectType,
                _linkMassDataContextItem.ObjectType),
            StringComparer.OrdinalIgnoreCase);

        private void OnSourceReplaced(object sender, EventArgs eventArgs)
        {
            // The reload is started without being awaited, since the event handler itself is
            // synchronous.
            OnSourceReplacedAsync().Forget();
        }

        private async Task OnSourceReplacedAsync()
        {
            // Only the source object and the linked data are refreshed; roles, child lists and
            // _linkSourceIsPrimaryDataObject keep the values from ApplyContext.
            _linkSourceCoreDataObject = await _linkSourceContextItem.GetSourceAsync();
            await InitializeSourceAsync();
        }

        private async Task InitializeSourceAsync()
        {
            // The add icon needs non-fallback roles, a primary and editable source, and at least
            // one addable role; the checks stop at the first false.
            AddIconVisible = !_isFallbackTargetRoles
                             && _linkSourceCoreDataObject != null
                             && _linkSourceIsPrimaryDataObject
                             && _linkSourceCoreDataObject.Editable
                             && GetAddableTargetRoles().Any();

            // The context item is loaded first, so that the linked data is rebuilt from its
            // current mass data.
            await _linkMassDataContextItem.LoadAsync();
            await UpdateLinkedDataFromContextItemAsync();
        }

        private async Task StartUpdateAsync()
        {
            // Waits for the update slot before starting the form's progress tracker, so progress
            // start and finish stay paired with the lock.
            await _updateSemaphore.WaitAsync();
            OwnerForm?.ProgressTracker.Start();
        }

        private void FinishUpdate()
        {
            // The list refresh, visibility check and progress end run on the main thread; the
            // semaphore is released after the Invoke call.
            _mainThreadDispatcher.Invoke(() =>
            {
                UpdateListItems();
                ReevaluateVisibility();
                OwnerForm?.ProgressTracker.Finish();
            });

            _updateSemaphore.Release();
        }

        private void OnLinkChanged([NotNull] ICoreDataObject coreDataObject, [NotNull] CoreLinkChangedEventArgs eventArgs)
        {
            // Ignored outside edit mode and for links whose target type differs from the list's
            // object type.
            if (Mode != FormState.Edit || eventArgs.Link.TargetObjectType != _linkMassDataContextItem?.ObjectType)
            {
                return;
            }

            UpdateLinkedDataFromLinkChangeAsync(coreDataObject, eventArgs).Forget();
        }

        /// <summary>
        /// Applies a single added or removed link under the update lock; any other change kind only
        /// refreshes the lists in FinishUpdate.
        /// </summary>
        private async Task UpdateLinkedDataFromLinkChangeAsync([NotNull] ICoreDataObject coreDataObject, [NotNull] CoreLinkChangedEventArgs eventArgs)
        {
            await StartUpdateAsync();

            try
            {
                switch (eventArgs.Change)
                {
                    case CoreLinkChange.Added:
                        await AddLinkedDataObjectAsync(coreDataObject, eventArgs.Link);
                        break;
                    case CoreLinkChange.Removed:
                        RemoveLinkedDataObject(eventArgs.Link);
                        break;
                }
            }
            finally
            {
                FinishUpdate();
            }
        }

        private void RemoveLinkedDataObject([NotNull] ICoreLink linkToRemove)
        {
            // Drops every entry whose link equals the removed one; a null list stays null.
            _linkedDataObjects = _linkedDataObjects?
                .Where(linkedDataObject => !linkedDataObject.Link.Equals(linkToRemove))
                .ToArray();
        }

        private async Task AddLinkedDataObjectAsync([NotNull] ICoreDataObject coreDataObject, [NotNull] ICoreLink linkToAdd)
        {
            bool LinkedDataObjectEquals([NotNull] ILinkedCoreDataObject linkedDataObject)
            {
                return linkedDataObject.Link.Equals(linkToAdd);
            }

            // A link that is already listed is not added a second time.
            if (_linkedDataObjects != null && _linkedDataObjects.Any(LinkedDataObjectEquals))
            {
                return;
            }

            // If the target object cannot be obtained, the link is not shown.
            var targetCoreDataObject = await linkToAdd.GetTargetCoreDataObjectAsync();
            if (targetCoreDataObject is null)
            {
                return;
            }

            var coreDataObjects = _linkedDataObjects ?? Enumerable.Empty<ILinkedCoreDataObject>();
            // For a single-target definition, existing entries with the same definition are
            // dropped first. Example: a role showing object A that receives a link to B ends up
            // showing only B.
            if (!linkToAdd.Definition.MultipleTargetsAllowed)
            {
                coreDataObjects = coreDataObjects.Where(
                    linkedDataObject => linkedDataObject.Link.Definition != linkToAdd.Definition);
            }

            var linkedDataObject = coreDataObject.Links.ConvertToLinkedData(targetCoreDataObject, linkToAdd);

            // Union also removes entries equal to ones already present.
            _linkedDataObjects = coreDataObjects
                .Union(linkedDataObject.Yield())
                .ToArray();
        }

        /// <summary>
        /// Only context items that implement IContextItemWithManualChangeDetection are asked to
        /// check for changes; for other items the event is ignored.
        /// </summary>
        private void OnDataObjectChanged(object sender, CoreDataObjectEventArgs eventArgs)
        {
            // Once a form is in edit mode we would load all data from the context item
            //  for every property change which causes a deletion of all recently applied changes.
            if (Mode != FormState.View)
                return;

            (_linkMassDataContextItem as IContextItemWithManualChangeDetection)?.CheckForChangesAsync().Forget();
        }

        private void OnLinkMassDataChanged(IMassDataContextItem sender, MassDataChangedEventArgs eventArgs)
        {
            // Started without awaiting; the update lock orders it against other updates.
            UpdateLinkedDataFromContextItemAsync().Forget();
        }

        private async Task UpdateLinkedDataFromContextItemAsync()
        {
            await StartUpdateAsync();

            try
            {
                // Without a source object the list becomes empty. Missing mass data is replaced by
                // an empty CoreMassData before the linked data is resolved.
                _linkedDataObjects = _linkSourceCoreDataObject is null
                    ? Array.Empty<ILinkedCoreDataObject>()
                    : await _linkSourceCoreDataObject.Links.GetCurrentLinkedDataAsync(
                        _linkMassDataContextItem.MassData ?? new CoreMassData());
            }
            finally
            {
                FinishUpdate();
            }
        }

        private void AddSections()
        {
            // Rebuilt in _targetRoles order, one section per role.
            _listViewModels.Clear();

            foreach (var targetRole in _targetRoles)
            {
                AddSection(targetRole);
            }
        }

        private void AddSection(LinkListTargetRole targetRole)
        {
            // Remove and edit callbacks are passed only when the source is the primary object and
            // null otherwise; the navigation callback is always passed.
            var childViewModel = new LinkListByRoleViewModel(
                _availabilitySet,
                _mainThreadDispatcher,
                _imageProviders,
                _radialMenuViewModelFactory,
                _windowManager,
                _linkMassDataContextItem.SummaryConfiguration,
                _linkSourceIsPrimaryDataObject ? RemoveTargetAsync : (Func<ICoreLink, Task>) null,
                _linkSourceIsPrimaryDataObject ? EditTargetAsync : (Func<ICoreLink, Task>) null,
                NavigateToSelectedListItem,
                targetRole);

            _listViewModels.Add(childViewModel);
            AddChildWidget(childViewModel, new BaseWidgetDefinition(), OwnerForm);
        }

        private void NavigateToSelectedListItem(
            ICoreDataObject selectedCoreDataObject,
            IEnumerable<ICoreDataObject> allCoreDataObjects,
            DorvaLin.Core.Framework.Data.Summaries.SummaryConfiguration summaryConfiguration)
        {
            // Navigation from a list item works only in view mode.
            if (Mode != FormState.View)
                return;

            // The new context item carries all objects of the clicked list and the selected one,
            // so the opened record can page through the list.
            var newContextItem = new DataObjectWithCustomMassDataContextItem(allCoreDataObjects, selectedCoreDataObject, summaryConfiguration);

            var intentProperty = Definition.EntryAction as IntentProperty;
            // Falls back to a fixed intent when the definition has no entry action intent or its
            // id is blank.
            if (string.IsNullOrWhiteSpace(intentProperty?.Id))
            {
                intentProperty = new IntentProperty("smartdesign.base.OpenRecordWithList");
            }

            OwnerForm?.Navigate(intentProperty, newContextItem);
        }

        private void UpdateListItems()
        {
            foreach (var listViewModel in _listViewModels)
            {
                // Every child gets the same source object and the full linked data.
                listViewModel.UpdateItems(_linkSourceCoreDataObject, _linkedDataObjects);
            }
        }

        private IEnumerable<LinkListTargetRole> GetAddableTargetRoles()
        {
            // Lazy: evaluated each time it is enumerated, against the current roles and linked
            // data.
            return _targetRoles.Where(targetRole => targetRole.Editable && CanAddLink(targetRole.LinkDefinition));
        }

        private bool CanAddLink(ICoreLinkDefinition linkDefinition)
        {
            // A source that is not an editing object always allows adding, since
            // ApplyLinkChangesAsync works on an editing clone.
            if (!_linkSourceCoreDataObject.IsEditingObject)
            {
                return true;
            }

            if (linkDefinition.MultipleTargetsAllowed)
            {
                return true;
            }

            // Example: an editing source, a single-target role and an existing link L; adding is
            // allowed only if L can be removed. With no existing link, adding is always allowed.
            return !TryGetExistingLink(linkDefinition, out var existingLink)
                || _linkSourceCoreDataObject.Links.CanRemoveLink(existingLink);
        }

        /// <summary>
        /// Shows the roles a link can be added to in a selector popup; choosing one closes it and
        /// opens the link search for that role (OnNewTargetRoleSelectedAsync).
        /// </summary>
        private void OpenNewTargetRoleSelector()
        {
            // The addable roles are taken when the popup opens; the selection command runs
            // OnNewTargetRoleSelectedAsync.
            var selectorViewModel = new LinkListTargetRoleSelectorViewModel(GetAddableTargetRoles(),
                new AsyncCommand<LinkListTargetRole>(OnNewTargetRoleSelectedAsync));
            selectorViewModel.Initialize(new BaseWidgetDefinition(), OwnerForm);

            // The popup only offers a close button.
            _linkAttributeSelectorPopup = _popupViewModelFactory.CreateFromWidget(selectorViewModel, null, Caption,
                new DialogPopupButton[] { new DialogPopupCloseButton() });
            _windowManager.ShowPopup(_linkAttributeSelectorPopup);
        }

        internal async Task OnNewTargetRoleSelectedAsync(LinkListTargetRole targetRole)
        {
            // Roles that are not editable are ignored and the popup stays open.
            if (!targetRole.Editable)
                return;

            _linkAttributeSelectorPopup?.Close();

            // Finds the child list whose role equals the selected one; if there is none, nothing
            // further happens.
            var targetLinkListViewModel = _listViewModels.FirstOrDefault(
                roleViewModel => roleViewModel.TargetRole == targetRole);

            if (targetLinkListViewModel != null)
                await NavigateToLinkSearchAsync(targetLinkListViewModel);
        }

        private async Task NavigateToLinkSearchAsync([NotNull] LinkListByRoleViewModel targetLinkListViewModel)
        {
            var targetLinkDefinition = targetLinkListViewModel.TargetRole.LinkDefinition;

            // For a single-target role whose existing link points to an uncommitted child, a hint
            // is shown first. It cannot be cancelled, and the search opens afterwards.
            if (!targetLinkDefinition.MultipleTargetsAllowed
                && TryGetExistingLink(targetLinkDefinition, out var linkToChild)
                && IsUncommittedChild(linkToChild))
            {
                await ShowUnlinkUncommittedChildWarningMessageAsync(linkToChild);
            }

            try
            {
                // The search is limited to the widget's filter query; the chosen object is then
                // linked into this role's list.
                var navigationRequest = await _linkSearchNavigationFactory
                    .CreateForLinkDefinition(
                        OwnerForm,
                        _linkSourceCoreDataObject,
                        _linkMassDataContextItem.ObjectType,
                        targetLinkDefinition)
                    .WithQuery(_linkSearchQueryFilter)
                    .WithCallback(selection => OnLinkTargetSelectedAsync(targetLinkListViewModel, selection))
                    .BuildAsync();

                _navigationService.Navigate(navigationRequest);
            }
            catch (InvalidNavigationException e)
            {
                // Navigation failures are only logged; the user sees no message.
                Logger.Error("Cannot navigate to link search form.", e);
            }
        }

        private bool TryGetExistingLink(
            ICoreLinkDefinition linkDefinition,
            out ICoreLink existingLink)
        {
            // Returns the link of the first entry whose definition is the same object as the given
            // one (compared with ==); false when the list is null or has no match.
            existingLink = _linkedDataObjects?.FirstOrDefault(
                linkedDataObject => linkedDataObject.Link.Definition == linkDefinition)?.Link;

            return existingLink != null;
        }

        private async Task OnLinkTargetSelectedAsync(LinkListByRoleViewModel targetLinkListViewModel, LinkSearchFormSelection selection)
        {
            // A cancelled or empty selection adds nothing.
            var targetCoreDataObject = selection?.SelectedCoreDataObject;
            if (targetCoreDataObject is null)
            {
                return;
            }

            await AddLinkedDataObjectAsync(targetLinkListViewModel, targetCoreDataObject, DisplayErrorMessageAsync);

            // On a failed add with a message, the search selector is kept open and an error dialog
            // is shown.
            async Task DisplayErrorMessageAsync(string errorMessage)
            {
                selection.KeepSelectorOpen();
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, errorMessage);
            }
        }

        private async Task AddLinkedDataObjectAsync(
            [NotNull] LinkListByRoleViewModel linkListViewModel,
            [NotNull] ICoreDataObject targetCoreDataObject,
            Func<string, Task> displayErrorFunc)
        {
            // For a single-target role, the existing link is removed before the new one is added;
            // the result's Success decides whether ApplyLinkChangesAsync saves.
            async Task<bool> AddLinkFuncAsync(ICoreDataObject editingCoreDataObject)
            {
                var linkDefinition = linkListViewModel.TargetRole.LinkDefinition;

                if (!linkDefinition.MultipleTargetsAllowed && TryGetExistingLink(linkDefinition, out var existingLink))
                {
                    editingCoreDataObject.Links.RemoveLink(existingLink);
                }

                var changeResult = await editingCoreDataObject.Links.AddLinkAsync(targetCoreDataObject, linkListViewModel.TargetRole.LinkDefinition);
                // Failures without a display message are not reported to the user.
                if (changeResult.Success == false && !string.IsNullOrEmpty(changeResult.DisplayMessage))
                {
                    await displayErrorFunc.Invoke(changeResult.DisplayMessage);
                }

                return changeResult.Success;
            }

            async Task LinkFuncAsync()
            {
                await ApplyLinkChangesAsync(AddLinkFuncAsync);
            }

            // Nothing happens when the role has no link definition.
            if (linkListViewModel?.TargetRole?.LinkDefinition is null)
            {
                return;
            }

            await ExecuteWithProgressAsync(LinkFuncAsync);
        }

        private async Task RemoveTargetAsync([NotNull] ICoreLink linkToChild)
        {
            // Always reports success, so in view mode an unlink is always saved.
            Task<bool> UnlinkFunc(ICoreDataObject editingCoreDataObject)
            {
                editingCoreDataObject.Links.RemoveLink(linkToChild);
                return Task.FromResult(true);
            }

            async Task UnlinkFuncAsync()
            {
                await ApplyLinkChangesAsync(UnlinkFunc);
            }

            // Unlinking an uncommitted child needs the user's confirmation; cancelling keeps the
            // link.
            if (IsUncommittedChild(linkToChild) && !await ConfirmUnlinkUncommittedChildAsync(linkToChild))
            {
                return;
            }

            await ExecuteWithProgressAsync(UnlinkFuncAsync);
        }

        private async Task ApplyLinkChangesAsync([NotNull] Func<ICoreDataObject, Task<bool>> linkChangeFunc)
        {
            // A non-editing source is cloned for editing, so that changes are never made on the
            // loaded object itself.
            var editingCoreDataObject = _linkSourceCoreDataObject;
            if (!editingCoreDataObject.IsEditingObject)
            {
                editingCoreDataObject = _coreDataObjectFactory.CloneForEditing(editingCoreDataObject);
            }

            var shouldSave = await linkChangeFunc(editingCoreDataObject);
            // Nothing is saved when the change failed, or in edit mode, where the change stays on
            // the editing object.
            if (!shouldSave || Mode == FormState.Edit)
            {
                return;
            }

            try
            {
                await _dataObjectRepository.UpdateAsync(editingCoreDataObject);
            }
            catch (SaveInterruptedException)
            {
                // No need to display a message, simply abort.
            }
            catch (SaveFailedException e) when (!string.IsNullOrEmpty(e.ErrorMessageToDisplay))
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, e.ErrorMessageToDisplay);
            }
            catch (Exception e)
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageSaveFailed);
                Logger.Error("Failed to save data object", e);
            }
        }

        #region Handle Unlink Uncommitted Childs

        private bool IsUncommittedChild([CanBeNull] ICoreLink linkToChild)
        {
            var editingCoreDataObject = _linkSourceCoreDataObject;

            // True only for a non-null link whose child node under the source's editing node
            // exists and is uncommitted.
            return linkToChild is not null
                && editingCoreDataObject.Editing.Node.TryGetChild(linkToChild, out var linkedChildNode)
                && linkedChildNode.IsUncommitted;
        }

        private async Task ShowUnlinkUncommittedChildWarningMessageAsync([NotNull] ICoreLink linkToChild)
        {
            var warningMessage = CreateUnlinkUncommittedChildWarningMessage(linkToChild);
            await _windowManager.ShowDialogAsync(Strings.DialogHintTitle, warningMessage);
        }

        private async Task<bool> ConfirmUnlinkUncommittedChildAsync([NotNull] ICoreLink linkToChild)
        {
            var warningMessage = CreateUnlinkUncommittedChildWarningMessage(linkToChild);
            var dialog = DialogBuilder.CreateDialog(Strings.DialogHintTitle, warningMessage)
                .WithNegativeAction(Strings.DialogCancel)
                .WithPositiveAction(Strings.NestedEditDiscardNestedRecordsDialogPositiveCaption)
                .Build();

            // Returns true only when the user picks the positive action; cancelling or dismissing
            // returns false.
            return await _windowManager.ShowDialogAsync(dialog) == DialogResult.Positive;
        }

        private string CreateUnlinkUncommittedChildWarningMessage([NotNull] ICoreLink linkToChild)
        {
            var editingCoreDataObject = _linkSourceCoreDataObject;

            // The stronger message is used when the linked child node itself has uncommitted child
            // nodes.
            var nestedRecordExists =
                editingCoreDataObject.Editing.Node.TryGetChild(linkToChild, out var linkedChildNode)
                && linkedChildNode.Children.Any(node => node.IsUncommitted);

            return nestedRecordExists
                ? Strings.NestedEditUnlinkUncommittedRecordWithNestedRecordsDialogMessage
                : Strings.NestedEditUnlinkUncommittedRecordDialogMessage;
        }

        #endregion

        private async Task EditTargetAsync([NotNull] ICoreLink linkToChild)
        {
            // Loads the target without the cache and without tagging it as recently used, so that
            // the edit starts from current data.
            async Task EditLinkDataObject()
            {
                ICoreDataObject coreDataObject;
                try
                {
                    var dataLoadingOptions = new DataLoadingOptions()
                        .WithCachedLoading(false)
                        .WithTagAsRecentlyUsed(false);

                    coreDataObject = await _dataObjectRepository.GetAsync(
                        linkToChild.TargetObjectType,
                        linkToChild.TargetGuid,
                        dataLoadingOptions);
                }
                catch (Exception e)
                {
                    Logger.Error("Failed getting data object for editing.", e);
                    await _windowManager.ShowDialogAsync(
                        Strings.DialogHintTitle,
                        Strings.ErrorMessageDataCanNotBeLoaded);
                    return;
                }

                // Objects without edit permission are refused with a hint instead of being opened.
                if (!coreDataObject.Editable)
                {
                    await _windowManager.ShowDialogAsync(
                        Strings.DialogHintTitle,
                        Strings.ErrorMessageNoPermission);
                    return;
                }

                // Checked after the awaits above, since the widget may have been unloaded while
                // loading or while a dialog was open.
                if (IsUnloaded)
                {
                    return;
                }

                var editCoreDataObject = _coreDataObjectFactory.CloneForEditing(coreDataObject);

                // The clone is nested under the source's editing object through the link
                // definition before the edit form opens.
                await _linkSourceCoreDataObject.Editing.NestAsync(editCoreDataObject, linkToChild.Definition);

                try
                {
                    // The edit form receives the source object as its exported link source.
                    var navigationRequest = _recordNavigationFactory
                        .CreateForEdit(OwnerForm, editCoreDataObject)
                        .WithExportedLinkSource(_linkSourceCoreDataObject)
                        .Build();

                    _navigationService.Navigate(navigationRequest);
                }
                catch (InvalidNavigationException e)
                {
                    Logger.Error("Failed to navigate to edit form.", e);
                    await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                }
            }

            // Nothing happens for a null link or when editing data objects is unavailable.
            if (linkToChild is null || !_availabilitySet.DataObjectEditingAvailable)
            {
                return;
            }

            await ExecuteWithProgressAsync(EditLinkDataObject);
        }

        public override void OnUnload()
        {
            // Undoes the subscriptions from ApplyContext; both primary-source handlers are removed
            // because the mode at set-up decided which one was added.
            if (_linkSourceIsPrimaryDataObject && _linkSourceCoreDataObject != null)
            {
                _linkSourceCoreDataObject.Links.LinkChanged -= OnLinkChanged;
                _linkSourceCoreDataObject.Changed -= OnDataObjectChanged;
            }

            if (!_linkSourceIsPrimaryDataObject && _linkSourceContextItem != null)
            {
                _linkSourceContextItem.SourceReplaced -= OnSourceReplaced;
            }

            if (_linkMassDataContextItem != null)
            {
                _linkMassDataContextItem.MassDataChanged -= OnLinkMassDataChanged;
            }

            base.OnUnload();
        }
    }
}

/*
 * Drives the editable position list of an opportunity form. Users can add positions through a
 * command popup, a debounced product search, a product search dialog or a product catalog overlay,
 * and can edit a position inline or in a full form. SetupList wires the commands and the product
 * selector only when IsEditable holds, and the search members rely on the delayed executor created
 * there. Two optional script evaluators switch off inline creation and inline editing while the
 * form runs; OnUnload detaches them. Item taps, search results and newly created positions all go
 * through SwitchPositionToInlineEdit and SwitchPositionsToRead, which decide which single position
 * is being edited.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Opportunity;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Data.Selector;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget.Field;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using FieldNames = LorleRix.DomainEntity.FieldNames;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
    public partial class OpportunityPositionListViewModel : PositionListViewModel<IOpportunityPositionsListDefinition, IOpportunityPositionTree>
    {
        /// <summary>
        /// How many product hits the inline search preview shows. The search asks for one more than
        /// this, so an extra hit only signals that a "show more" entry is needed.
        /// </summary>
        private const int PRODUCT_SEARCH_PREVIEW_ITEM_COUNT = 5;

        private readonly IContextItemFactory _contextItemFactory;
        /// <summary>
        /// Protected so subclasses can use it. It is also handed to the product search dialog and
        /// the product catalog so they can build their own data objects.
        /// </summary>
        protected readonly ICoreDataObjectFactory CoreDataObjectFactory;
        private readonly IDelayedExecutorFactory _delayedExecutorFactory;
        private readonly IBackend _backend;
        private readonly IOpportunityPositionHelper _opportunityPositionHelper;
        private readonly IContextFactory _contextFactory;
        private readonly ITeamFilterFactory _teamFilterFactory;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly ILocalBackend _localBackend;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly ICoreDataObjectSelector _coreDataObjectSelector;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly ISettings _settings;
        private readonly ICustomPopupFactory _customPopupFactory;
        /// <summary>
        /// Exists only when the form is in edit mode and the definition scripts
        /// DisableInlineCreation. While it is null, the product search stays visible.
        /// </summary>
        private IValueEvaluator<bool> _disableInlineCreationScriptEvaluator;

        private string _productSearchTerm = string.Empty;
        private bool _productSearchInProgress;
        /// <summary>
        /// Kept apart from the collection so the results can be hidden without emptying them.
        /// ProductSearchResultsVisible needs this flag cleared and at least one result.
        /// </summary>
        private bool _productSearchResultsHidden;
        /// <summary>
        /// Runs ProductSearch after the term stops changing. It is created in
        /// InitializeProductSelector, so every member that calls Cancel or ExecuteDelayed depends
        /// on that having run.
        /// </summary>
        private IDelayedExecutor _delayedExecutor;

        /// <summary>
        /// True while the DisableInlineEdit script yields true. Taps and newly created positions
        /// then open the full edit form instead of the inline editor.
        /// </summary>
        private bool _inlineEditDisabled;
        private IValueEvaluator<bool> _disableInlineEditScriptEvaluator;

        /// <summary>
        /// Stores the dependencies and passes the shared ones to the base list. The position helper
        /// goes to the base and is also kept here under its opportunity-specific interface for
        /// creation calls. ActionCommand is always created, but HasAction exposes it only while the
        /// list is editable.
        /// </summary>
        public OpportunityPositionListViewModel(IMainThreadDispatcher mainThreadDispatcher, 
            IDataObjectRepository dataObjectRepository, 
            IContextItemFactory contextItemFactory, 
            ICoreDataObjectFactory coreDataObjectFactory, 
            IDelayedExecutorFactory delayedExecutorFactory, 
            IBackend backend, 
            IOpportunityPositionHelper positionHelper, 
            IFeatureSet featureSet, 
            IContextFactory contextFactory, 
            ITeamFilterFactory teamFilterFactory, 
            IPopupViewModelFactory popupViewModelFactory, 
            IWindowManager windowManager, 
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, 
            ILocalBackend localBackend, 
            IAvailabilitySet availabilitySet, 
            IDeviceInfoProvider deviceInfoProvider,
            IScriptEvaluatorFactory scriptEvaluatorFactory, 
            IFieldWidgetViewModelFactory fieldWidgetViewModelFactory, 
            ICoreDataObjectSelector coreDataObjectSelector, 
            IServerFeatureSet serverFeatureSet, 
            ISettings settings, 
            ICustomPopupFactory customPopupFactory
            ) : base(mainThreadDispatcher, dataObjectRepository, positionHelper, featureSet, objectTypeDefinitionRepository, fieldWidgetViewModelFactory)
        {
            _contextItemFactory = contextItemFactory;
            CoreDataObjectFactory = coreDataObjectFactory;
            _delayedExecutorFactory = delayedExecutorFactory;
            _backend = backend;
            _opportunityPositionHelper = positionHelper;
            _contextFactory = contextFactory;
            _teamFilterFactory = teamFilterFactory;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _localBackend = localBackend;
            _availabilitySet = availabilitySet;
            _deviceInfoProvider = deviceInfoProvider;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _coreDataObjectSelector = coreDataObjectSelector;
            _serverFeatureSet = serverFeatureSet;
            _settings = settings;
            _customPopupFactory = customPopupFactory;

            ActionCommand = new SimpleCommand(AddIconSelected);
        }

        /// <summary>
        /// Tells the base list which object type its rows are.
        /// </summary>
        protected override ObjectTypeName ObjectTypeName { get; } = ObjectTypeNames.OpportunityPosition;

        /// <summary>
        /// Commands and the product selector are created only while the list is editable. In read
        /// mode PositionSelectedCommand, ProductSelectedCommand, ClearProductSearchCommand and the
        /// delayed executor stay unset.
        /// </summary>
        protected override void SetupList()
        {
            if (IsEditable)
            {
                PositionSelectedCommand = new SimpleCommand<PositionBaseItemViewModel>(OnPositionSelected);

                InitializeProductSelector();
            }
        }

        /// <summary>
        /// The total shown by the base list comes from the opportunity's own TotalAmount field, not
        /// from a sum built here.
        /// </summary>
        protected override ICoreField GetTotalAmount()
        {
            return CoreDataObject[FieldNames.Opportunity.TotalAmount];
        }

        /// <summary>
        /// The "no positions" label appears only when the list is empty and the user cannot add
        /// anything. For example, an empty list in edit mode with the OpportunitiesEdit feature
        /// available hides the label, because the add action is offered instead.
        /// </summary>
        public override bool NoPositionLabelVisible => !Items.Any() && (OwnerForm.Mode != FormState.Edit || !FeatureSet.OpportunitiesEdit.IsAvailable);

        /// <summary>
        /// Group rows always open their edit form. Plain position rows toggle: tapping the one in
        /// inline edit closes it, and tapping any other row moves inline editing there. Taps are
        /// ignored while the widget is disabled.
        /// </summary>
        private void OnPositionSelected(PositionBaseItemViewModel positionItemViewModel)
        {
            if (Disabled)
                return;

            if (positionItemViewModel is PositionGroupItemViewModel)
            {
                OpenEditFormFromTree(positionItemViewModel);
                return;
            }

            var item = positionItemViewModel as PositionItemViewModel;

            if (item == null)
                return;

            if (item.EditMode)
            {
                SwitchPositionsToRead();
            }
            else
            {
                SwitchPositionToInlineEdit(positionItemViewModel);
            }
        }

        /// <summary>
        /// Does nothing unless an edit intent exists for the row type and the row carries a data
        /// object. The form edits a clone from CloneDependentForEditing rather than the object held
        /// by the tree.
        /// </summary>
        private void OpenEditFormFromTree(PositionBaseItemViewModel positionItemViewModel)
        {
            var intentProperty = this.GetPositionEditIntent(positionItemViewModel);
            if (intentProperty == null)
                return;

            var positionCoreDataObject = positionItemViewModel.PositionCoreDataObject;
            if (positionCoreDataObject == null)
                return;

            var positionCoreDataObjectForEditing = CoreDataObjectFactory.CloneDependentForEditing(positionCoreDataObject);

            NavigateToPositionEditForm(positionCoreDataObjectForEditing, intentProperty);
        }

        /// <summary>
        /// The position is exported as the main context item of the target form, which is how that
        /// form learns which position it edits.
        /// </summary>
        private void NavigateToPositionEditForm(IDependentCoreDataObject positionCoreDataObject, IntentProperty intentProperty)
        {
            var positionContextItem = this.CreatePositionContextItemForEditing(positionCoreDataObject);

            OwnerForm.Navigate(intentProperty, 
                new NavigationOptions().WithExportedContext(context => context.ExportMain(positionContextItem)));
        }

        private IDataObjectContextItem CreatePositionContextItemForEditing(ICoreDataObject positionCoreDataObjectForEditing)
        {
            return _contextItemFactory.CreateDataObjectContextItem(positionCoreDataObjectForEditing);
        }

        /// <summary>
        /// Groups use a fixed intent identifier, the same one CreateNewPositionGroup uses. Plain
        /// positions use the definition's EntryAction when it is an IntentProperty. Any other row
        /// type, or a non-intent EntryAction, yields null, and callers treat null as "do nothing".
        /// </summary>
        private IntentProperty GetPositionEditIntent(PositionBaseItemViewModel positionItemViewModel)
        {
            if (positionItemViewModel is PositionGroupItemViewModel)
            {
                return new IntentProperty("smartdesign.opportunity.OpenOpportunityPositionGroup");
            }

            if (positionItemViewModel is PositionItemViewModel)
            {
                return Definition.EntryAction as IntentProperty;
            }

            return null;
        }
        
        public override bool HasAction => IsEditable;

        /// <summary>
        /// All checks must pass in order. The form must be in edit mode with OpportunitiesEdit
        /// available. Without a server connection, the OpportunityPositionOfflineEdit feature is
        /// required. The opportunity must exist and be neither a Cpq opportunity nor marked by
        /// PositionDisplayLocked.
        /// </summary>
        internal bool IsEditable
        {
            get
            {
                if (OwnerForm.Mode != FormState.Edit || !FeatureSet.OpportunitiesEdit.IsAvailable)
                    return false;

                if (!_deviceInfoProvider.ConnectionToTheServerAvailable && !FeatureSet.OpportunityPositionOfflineEdit.IsAvailable)
                    return false;

                return CoreDataObject != null && !OpportunityUtils.IsCpqOpportunity(CoreDataObject) && !OpportunityUtils.PositionDisplayLocked(CoreDataObject);
            }
        }


        /// <summary>
        /// Closes any open inline editor before offering creation options, so unsaved inline state
        /// is not left open behind the popup. Nothing happens while the widget is disabled or
        /// before a position tree exists.
        /// </summary>
        private void AddIconSelected()
        {
            if (Disabled || PositionTree == null)
                return;

            SwitchPositionsToRead();
            
            ShowCreateOpportunityPositionSelector();
        }
        
        /// <summary>
        /// Offers the ways to create a position (GetCommandItemsForOpportunityPositionSelector) in a
        /// command list popup; choosing one closes it and runs the entry.
        /// </summary>
        private void ShowCreateOpportunityPositionSelector()
        {
            var commandListViewModel = new CommandListViewModel(GetCommandItemsForOpportunityPositionSelector());
            var popup = _popupViewModelFactory.CreateFromWidget(commandListViewModel, null, Caption,
                new DialogPopupButton[] { new DialogPopupCloseButton() });
            _windowManager.ShowPopup(popup);
        }

        /// <summary>
        /// Builds the creation menu. The catalog and group entries depend on the availability set.
        /// The plain "new position" entry is inserted first when the setting has the Position flag,
        /// or when nothing else was added, so the menu is never empty. Example: catalog allowed,
        /// groups not allowed, flag unset gives only the catalog entry; nothing allowed and flag
        /// unset gives only the new-position entry.
        /// </summary>
        private List<ICommandItem> GetCommandItemsForOpportunityPositionSelector()
        {
            var commandItemsForPositionSelector = new List<ICommandItem>();
            if (_availabilitySet.CanCreateOpportunityPositionViaProductCatalog)
                commandItemsForPositionSelector.Add(new OpportunityNewPositionSelectorItem(Strings.ProductCatalogOpenCommandTitle, OpenProductCatalog));

            if (_availabilitySet.CanCreateOpportunityPositionGroupViaForm)
                commandItemsForPositionSelector.Add(new OpportunityNewPositionSelectorItem(Strings.OpportunityPositionNewGroupCommandTitle, CreateNewPositionGroup));
            
            if (_settings.OpportunityPositionCreation.Value.HasFlag(OpportunityPositionCreationOption.Position) || !commandItemsForPositionSelector.Any())
                commandItemsForPositionSelector.Insert(0, new OpportunityNewPositionSelectorItem(Strings.OpportunityPositionNewCommandTitle, CreateNewPosition));
            return commandItemsForPositionSelector;
        }

        /// <summary>
        /// Needs an IntentProperty EntryAction, otherwise it does nothing. The helper creates a
        /// fresh position for the current opportunity, which is then opened in the edit form.
        /// </summary>
        private void CreateNewPosition()
        {
            var intentProperty = Definition.EntryAction as IntentProperty;
            if (intentProperty == null)
                return;

            IDependentCoreDataObject positionCoreDataObject = _opportunityPositionHelper.CreateNewPosition(CoreDataObject);

            NavigateToPositionEditForm(positionCoreDataObject, intentProperty);
        }

        /// <summary>
        /// Group creation needs a server connection unless the
        /// OpportunityPositionGroupsOfflineCreate feature is available. Otherwise an error dialog
        /// is shown and nothing is created.
        /// </summary>
        private void CreateNewPositionGroup()
        {
            if (!FeatureSet.OpportunityPositionGroupsOfflineCreate.IsAvailable && !_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return;
            }

            IDependentCoreDataObject positionCoreDataObject = _opportunityPositionHelper.CreateNewPositionGroup(CoreDataObject);

            NavigateToPositionEditForm(positionCoreDataObject, new IntentProperty("smartdesign.opportunity.OpenOpportunityPositionGroup"));
        }


        public string ProductSearchPlaceholderText => Strings.OpportunityProductSearchPlaceholder;

        /// <summary>
        /// An empty or null term clears results and cancels any pending search. Any other term
        /// restarts the debounce, so typing "abc" quickly leads to one search for "abc" once input
        /// pauses.
        /// </summary>
        public string ProductSearchTerm
        {
            get => _productSearchTerm;
            set
            {
                _productSearchTerm = value;

                if (string.IsNullOrEmpty(_productSearchTerm))
                {
                    ClearProductSearchResults();
                }
                else
                {
                    ScheduleProductSearch();
                }

                OnPropertyChanged(nameof(ProductSearchTerm));
            }
        }

        public ObservableCollection<OpportunityPositionProductSearchItemViewModel> ProductSearchResults { get; } = new ObservableCollection<OpportunityPositionProductSearchItemViewModel>();

        /// <summary>
        /// The change notification is marshalled to the main thread because the setter is also
        /// called from ProductSearch, which may continue off the main thread after its await.
        /// </summary>
        public bool ProductSearchInProgress
        {
            get => _productSearchInProgress;
            set
            {
                _productSearchInProgress = value;
                MainThreadDispatcher.Invoke(() => OnPropertyChanged(nameof(ProductSearchInProgress)));
            }
        }

        public bool ProductSearchResultsVisible => !_productSearchResultsHidden && ProductSearchResults.Any();
        public IAsyncCommand ProductSelectedCommand { get; private set; }
        public ICommand ClearProductSearchCommand { get; private set; }
        /// <summary>
        /// A new command instance is built on every read of this property.
        /// </summary>
        public ICommand SwitchAllItemsToReadModeCommand => new SimpleCommand(SwitchPositionsToRead);

        /// <summary>
        /// Reads both script flags first, so the visibility and editability state is settled before
        /// commands exist. The delayed executor gets ProductSearch and a delay value of 500.
        /// </summary>
        private void InitializeProductSelector()
        {
            InitializeProductSearchVisibility();
            InitializeInlineEditability();
            ProductSelectedCommand = new AsyncCommand<OpportunityPositionProductSearchItemViewModel>(ProductSelectedAsync);
            ClearProductSearchCommand = new SimpleCommand(ClearProductSearchResults);
            _delayedExecutor = _delayedExecutorFactory.CreateDelayedExecutor(ProductSearch, 500);
        }

        /// <summary>
        /// The evaluator is created only in edit mode and when the definition sets
        /// DisableInlineCreation. It reads the form's script context lazily through the provider,
        /// and its ValueChanged event keeps ProductSearchVisible current.
        /// </summary>
        private void InitializeProductSearchVisibility()
        {
            if (OwnerForm?.Mode == FormState.Edit)
            {
                if (Definition?.DisableInlineCreation != null)
                {
                    _disableInlineCreationScriptEvaluator = _scriptEvaluatorFactory.CreateForScriptableProperty<bool>(
                        scriptContextProvider: new ScriptContextProvider(() => OwnerForm?.ScriptContext),
                        scriptableProperty: Definition.DisableInlineCreation, 
                        options: ScriptEvaluatorOptions.Default);

                    _disableInlineCreationScriptEvaluator.ValueChanged += OnDisableInlineCreationValueChanged;
                }
            }

            UpdateProductSearchVisibility();
        }

        private void OnDisableInlineCreationValueChanged(IValueEvaluator valueEvaluator)
        {
            UpdateProductSearchVisibility();
        }

        /// <summary>
        /// Visible unless a creation evaluator exists and currently returns true.
        /// </summary>
        private void UpdateProductSearchVisibility()
        {
            this.ProductSearchVisible = _disableInlineCreationScriptEvaluator == null || !_disableInlineCreationScriptEvaluator.GetValue();
        }

        /// <summary>
        /// Sets the busy flag right away, so the UI shows progress during the debounce delay and
        /// not only during the backend call.
        /// </summary>
        private void ScheduleProductSearch()
        {
            ProductSearchInProgress = true;

            _delayedExecutor.ExecuteDelayed();
        }

        /// <summary>
        /// Called by the delayed executor with its cancellation token. It reads _productSearchTerm
        /// at run time, so it always searches the latest term. The team filter covers all
        /// accessible products, sorted by keyword. Only page 1 with preview count plus one entries
        /// is fetched. A BackendException clears the results. The finally block resets the busy
        /// flag on every path, including the early return for an empty term.
        /// </summary>
        internal async Task ProductSearch(CancellationToken cancellationToken)
        {
            if (Disabled)
            {
                ClearProductSearchResults();
                return;
            }

            ProductSearchInProgress = true;

            try
            {
                if (string.IsNullOrEmpty(_productSearchTerm))
                {
                    ClearProductSearchResults();
                    return;
                }

                var contextItem = _teamFilterFactory.CreateAllAccessible(ObjectTypeNames.Product);

                var productDataObjectList = await OpportunityUtils.ExecuteProductSearchAsync(
                        backend: _backend,
                        serverFeatureSet: _serverFeatureSet,
                        objectTypeDefinitionRepository: _objectTypeDefinitionRepository,
                        searchTerm: _productSearchTerm,
                        orderByFieldName: FieldNames.Keyword,
                        teamFilter: contextItem, 
                        page: 1,
                        entriesPerPage: PRODUCT_SEARCH_PREVIEW_ITEM_COUNT + 1,
                        cancellationToken: cancellationToken);

                this.SetProductSearchResults(CreateProductSearchItems(productDataObjectList.Objects));
            }
            catch (BackendException)
            {
                ClearProductSearchResults();
            }
            finally
            {
                ProductSearchInProgress = false;
            }
        }

        /// <summary>
        /// Replaces the collection on the main thread, since the UI observes it. A null argument
        /// only empties it. Results are shown again after every call, which is why
        /// ClearProductSearchResults hides them afterwards.
        /// </summary>
        private void SetProductSearchResults(IEnumerable<OpportunityPositionProductSearchItemViewModel> itemViewModels)
        {
            MainThreadDispatcher.Invoke(() =>
            {
                ProductSearchResults.Clear();

                if (itemViewModels != null)
                {
                    ProductSearchResults.AddRange(itemViewModels);
                }

                ShowProductSearchResults();
            });
        }

        /// <summary>
        /// Cancels a pending search and resets the backing field directly rather than through
        /// ProductSearchTerm, so the setter does not run again and schedule or clear a second time.
        /// Hiding comes last so the show triggered by SetProductSearchResults does not remain the
        /// final state.
        /// </summary>
        private void ClearProductSearchResults()
        {
            _delayedExecutor.Cancel();
            _productSearchTerm = "";

            SetProductSearchResults(null);

            ProductSearchInProgress = false;

            HideProductSearchResults();
        }

        private void ShowProductSearchResults()
        {
            _productSearchResultsHidden = false;
            OnPropertyChanged(nameof(ProductSearchResultsVisible));
        }

        private void HideProductSearchResults()
        {
            _productSearchResultsHidden = true;
            OnPropertyChanged(nameof(ProductSearchResultsVisible));
        }

        /// <summary>
        /// Lazy sequence, built while SetProductSearchResults runs. With 6 hits, the first 5 become
        /// product rows and a "show more" row follows. With 3 hits, only 3 product rows are
        /// produced. Each hit is wrapped as a partial core data object.
        /// </summary>
        private IEnumerable<OpportunityPositionProductSearchItemViewModel> CreateProductSearchItems(IReadOnlyList<IDataObject> products)
        {
            foreach (var product in products.Take(PRODUCT_SEARCH_PREVIEW_ITEM_COUNT))
            {
                yield return
                    new OpportunityPositionProductSearchProductItemViewModel(
                        CoreDataObjectFactory.CreatePartial(product));
            }

            if (products.Count > PRODUCT_SEARCH_PREVIEW_ITEM_COUNT)
            {
                yield return new OpportunityPositionProductSearchShowMoreItemViewModel();
            }
        }

        /// <summary>
        /// A product row adds a position for that product. The "show more" row opens the full
        /// search dialog with the current term. Either way the term is reset to empty afterwards,
        /// which clears and hides the preview through the setter.
        /// </summary>
        private async Task ProductSelectedAsync(OpportunityPositionProductSearchItemViewModel searchItem)
        {
            var productSearchProductItem = searchItem as OpportunityPositionProductSearchProductItemViewModel;
            if (productSearchProductItem != null)
            {
                await AddPositionFromProductAsync(productSearchProductItem.ProductCoreDataObject);
            }
            else if (searchItem is OpportunityPositionProductSearchShowMoreItemViewModel)
            {
                await OpenProductSearchDialogAsync(ProductSearchTerm);
            }

            ProductSearchTerm = string.Empty;
        }

        /// <summary>
        /// The mass data context item must be initialized, here with a default definition, before
        /// the selector uses it. If no product is chosen and null is returned, nothing is added.
        /// </summary>
        private async Task OpenProductSearchDialogAsync(string searchTerm)
        {
            var productMassDataContextItem = new ProductMassDataContextItem(
                _backend,
                CoreDataObjectFactory,
                ObjectTypeDefinitionRepository,
                _serverFeatureSet,
                _teamFilterFactory);

            productMassDataContextItem.Initialize(new MassDataContextItemDefinition());

            var selectedDataObject = await _coreDataObjectSelector.SelectAsync(
                OwnerForm,
                productMassDataContextItem,
                Strings.SearchFormTitle,
                searchTerm);

            if (selectedDataObject != null)
            {
                await AddPositionFromProductAsync(selectedDataObject);
            }
        }

        /// <summary>
        /// A null result from the helper adds nothing. An association exception is shown as a hint
        /// dialog, falling back to the generic unknown-error text when it carries no message.
        /// </summary>
        private async Task AddPositionFromProductAsync(ICoreDataObject productCoreDataObject)
        {
            try
            {
                IDependentCoreDataObject newPositionCoreDataObject 
                    = await _opportunityPositionHelper.CreateNewPositionFromProductAsync(CoreDataObject, productCoreDataObject);

                if(newPositionCoreDataObject != null)
                {
                    await OnPositionCreatedFromSelectedProductAsync(newPositionCoreDataObject);
                }
            }
            catch (OpportunityPositionProductAssociationException opportunityPositionProductAssociationException)
            {
                await _windowManager.ShowDialogAsync(
                    Strings.DialogHintTitle,
                    string.IsNullOrEmpty(opportunityPositionProductAssociationException.ErrorMessageToDisplay) ?
                        Strings.ErrorMessageUnknownError :
                        opportunityPositionProductAssociationException.ErrorMessageToDisplay);
            }
        }

        /// <summary>
        /// OnBeforeSaveAsync runs under the form's progress tracker. Then, on the main thread, the
        /// position is added to the tree, its row is found by reference, and inline editing opens
        /// for it unless inline editing is disabled. If the row cannot be found, no editor opens.
        /// </summary>
        private async Task OnPositionCreatedFromSelectedProductAsync(IDependentCoreDataObject newPositionCoreDataObject)
        {
            await OwnerForm?.ProgressTracker.ExecuteAndContinueOnMainThreadAsync(
                MainThreadDispatcher,
                async () =>
                {
                    await newPositionCoreDataObject.OnBeforeSaveAsync();
                },
                () =>
                {
                    PositionTree?.Add(newPositionCoreDataObject);

                    var createdPositionItemViewModel = Items
                        .FirstOrDefault(item => item.PositionCoreDataObject == newPositionCoreDataObject);

                    if (createdPositionItemViewModel != null && this._inlineEditDisabled == false)
                    {
                        this.SwitchPositionToInlineEdit(createdPositionItemViewModel);
                    }
                });
        }

        /// <summary>
        /// Mirrors InitializeProductSearchVisibility for the DisableInlineEdit property. Without
        /// that property, inline editing stays enabled.
        /// </summary>
        private void InitializeInlineEditability()
        {
            if (OwnerForm?.Mode == FormState.Edit)
            {
                if (Definition?.DisableInlineEdit != null)
                {
                    this._disableInlineEditScriptEvaluator = this._scriptEvaluatorFactory.CreateForScriptableProperty<bool>(
                        scriptContextProvider: new ScriptContextProvider(() => OwnerForm?.ScriptContext),
                        scriptableProperty: Definition.DisableInlineEdit,
                        options: ScriptEvaluatorOptions.Default);

                    this._disableInlineEditScriptEvaluator.ValueChanged += this.OnDisableInlineEditValueChanged;
                }
            }

            this.UpdateInlineEditability();
        }

        private void OnDisableInlineEditValueChanged(IValueEvaluator valueEvaluator)
        {
            this.UpdateInlineEditability();
        }
        
        /// <summary>
        /// Only a change from enabled to disabled closes the open inline editors. A change back to
        /// enabled leaves rows in read mode until the user taps one.
        /// </summary>
        private void UpdateInlineEditability()
        {
            var oldValue = this._inlineEditDisabled;
            this._inlineEditDisabled = this._disableInlineEditScriptEvaluator != null && 
                                       this._disableInlineEditScriptEvaluator.GetValue();
            if (oldValue == false && this._inlineEditDisabled == true)
            {
                this.SwitchPositionsToRead();
            }
        }

        /// <summary>
        /// Closes every inline editor first, so this path leaves at most one position in inline
        /// edit. Group rows and rows already in edit mode are ignored after that. When inline
        /// editing is disabled, the full form opens instead. The command handed to the inline
        /// editor closes it and opens the full form. The switch runs without being awaited.
        /// </summary>
        private void SwitchPositionToInlineEdit(PositionBaseItemViewModel positionViewModel)
        {
            SwitchPositionsToRead();

            var positionItemViewModel = positionViewModel as PositionItemViewModel;
            if (positionItemViewModel == null || positionItemViewModel.EditMode)
                return;
            if (_inlineEditDisabled)
            {
                this.OpenEditFormFromTree(positionItemViewModel);
                return;
            }
            var context = CreatePositionContext(positionViewModel.PositionCoreDataObject);

            positionItemViewModel.SwitchToInlineEditModeAsync(context, new SimpleCommand(() =>
            {
                SwitchPositionsToRead();
                OpenEditFormFromTree(positionItemViewModel);
            }), OwnerForm).Forget();
        }

        /// <summary>
        /// The inline editor receives a context with one entry named "do", which holds the same
        /// kind of context item the full edit form receives.
        /// </summary>
        private IContext CreatePositionContext(ICoreDataObject positionCoreDataObject)
        {
            IDataObjectContextItem positionContextItem = this.CreatePositionContextItemForEditing(positionCoreDataObject);
            return _contextFactory.CreateContext(new ContextEntry("do", positionContextItem));
        }


        /// <summary>
        /// Only PositionItemViewModel rows currently in edit mode are switched. Group rows and rows
        /// already in read mode are left untouched.
        /// </summary>
        private void SwitchPositionsToRead()
        {
            foreach (var item in Items)
            {
                var positionItemViewModel = item as PositionItemViewModel;

                if (positionItemViewModel?.EditMode == true)
                {
                    positionItemViewModel.SwitchToReadMode();
                }
            }
        }

        /// <summary>
        /// The catalog overlay receives the opportunity and the live position tree, so positions
        /// chosen there are added without going through this list's search flow.
        /// </summary>
        private void OpenProductCatalog()
        {
            var productCatalogCustomFormContent = new ProductCatalogCustomFormContent(_objectTypeDefinitionRepository, _backend, _localBackend, CoreDataObjectFactory, _opportunityPositionHelper, DataObjectRepository, _windowManager, MainThreadDispatcher, CoreDataObject, PositionTree);

            _customPopupFactory.CreateOverlayPopup(productCatalogCustomFormContent).Show();
        }

        /// <summary>
        /// Both evaluators are detached and unloaded before the base unload. Nulling them keeps the
        /// visibility and editability checks from using an unloaded evaluator afterwards.
        /// </summary>
        public override void OnUnload()
        {
            if (this._disableInlineCreationScriptEvaluator != null)
            {
                this._disableInlineCreationScriptEvaluator.ValueChanged -= this.OnDisableInlineCreationValueChanged;
                this._disableInlineCreationScriptEvaluator.OnUnload();
                this._disableInlineCreationScriptEvaluator = null;
            }
            if (this._disableInlineEditScriptEvaluator != null)
            {
                this._disableInlineEditScriptEvaluator.ValueChanged -= this.OnDisableInlineEditValueChanged;
                this._disableInlineEditScriptEvaluator.OnUnload();
                this._disableInlineEditScriptEvaluator = null;
            }
            base.OnUnload();
        }
    }
}

/*
 * Shows a data object's parents from one hierarchy as a list widget, in read, edit or quick-edit
 * form. ApplyContext takes the primary data object from the context and builds an accessor for the
 * hierarchy named by HierarchyId. It then loads the parents and listens for their changes, and the
 * list items are rebuilt from the accessor's displayed items after every load or change. Tapping
 * an item either opens the parent or starts a parent search, whose positive result is fetched and
 * set on the accessor. The edit button opens a popup on a cloned widget and data object, and its
 * OK button validates and saves that clone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Item;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Validation;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
	/// <summary>
	/// Subclasses supply the hierarchy id, the definition values, the search query for each parent
	/// slot and the clones used by the quick-edit popup.
	/// </summary>
	public abstract class ParentsListViewModelBase : WidgetViewModel, IValidatableViewModel
	{
		private static readonly ILogger Logger = LogManager.Get(typeof(ParentsListViewModelBase).Name);

		protected readonly IDeviceInfoProvider DeviceInfoProvider;
		protected readonly IParentsHierarchyAccessorFactory ParentsHierarchyAccessorFactory;
		protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;
		protected readonly IImageProviders ImageProviders;
		protected readonly IDataObjectRepository DataObjectRepository;
		protected readonly INavigationHelper NavigationHelper;
		protected readonly IRadialMenuViewModelFactory RadialMenuViewModelFactory;
		protected readonly IWindowManager WindowManager;
		protected readonly ICoreDataObjectFactory CoreDataObjectFactory;
		protected readonly IParentSearchNavigationFactory ParentSearchNavigationFactory;
		protected readonly INavigationService NavigationService;
		protected readonly IContextFactory ContextFactory;
		protected readonly IContextItemFactory ContextItemFactory;
		protected readonly IPopupViewModelFactory PopupViewModelFactory;
		protected readonly IFeatureSet FeatureSet;
		protected readonly IMainThreadDispatcher MainThreadDispatcher;

		/// <summary>
		/// Created in Initialize, so Initialize must run before ApplyContext or ReloadAsync, which
		/// both call Reevaluate on it; GetVisibility reads _accessor, hence the re-evaluation once
		/// the accessor exists.
		/// </summary>
		private IConditionToken _visibilityConditionToken;
		/// <summary>
		/// Only dereferenced in GetIsSaveable after the _accessor check, and _accessor is only set
		/// after this field is assigned, so the &amp;&amp; chain keeps it from being read while
		/// null.
		/// </summary>
		private ICoreDataObject _coreDataObject;
		/// <summary>
		/// Stays null when the context has no data object or the hierarchy is missing; every
		/// visibility, loading and saving check treats null as "nothing to show or edit", and
		/// OnUnload sets it back to null.
		/// </summary>
		private IParentsHierarchyAccessor _accessor;
		private MassDataMessage _message;
		/// <summary>
		/// Set only on the popup's clone through SwitchToQuickEditing, which makes GetIsEditing
		/// true even though the clone's Mode may not be Edit.
		/// </summary>
		private bool _isQuickEditing;

		protected abstract string HierarchyId { get; }

		/// <summary>
		/// When true, each item is indented by its position: the first displayed item gets level 0,
		/// the third gets level 2.
		/// </summary>
		protected abstract bool IndentingEnabled { get; }
		protected abstract string DefinitionCaption { get; }
		protected abstract bool DefinitionEditable { get; }

		/// <summary>
		/// Handed to the accessor factory as a delegate, so it is called per parent definition when
		/// the accessor needs a search query.
		/// </summary>
		protected abstract Query GetParentSearchQuery(ICoreHierarchicalParentDefinition parentDefinition);
		protected abstract IBaseWidgetDefinition CloneDefinitionForQuickEditing();
		protected abstract ParentsListViewModelBase CloneWidgetForQuickEditing();

		public string Caption { get; protected set; }

		public MassDataMessage Message
		{
			get { return _message; }
			set
			{
				_message = value;
				OnPropertyChanged(nameof(Message));
			}
		}

		/// <summary>
		/// Populating replaces the whole collection through the Items setter, while clearing
		/// empties it in place.
		/// </summary>
		private ObservableCollection<ParentsListItemViewModel> _items = new ObservableCollection<ParentsListItemViewModel>();

		protected ParentsListViewModelBase(IDeviceInfoProvider deviceInfoProvider,
			IParentsHierarchyAccessorFactory parentsHierarchyAccessorFactory,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
			IImageProviders imageProviders,
			IDataObjectRepository dataObjectRepository,
			INavigationHelper navigationHelper,
			IRadialMenuViewModelFactory radialMenuViewModelFactory,
			IWindowManager windowManager,
			ICoreDataObjectFactory coreDataObjectFactory,
			IParentSearchNavigationFactory parentSearchNavigationFactory,
			INavigationService navigationService,
			IContextFactory contextFactory,
			IContextItemFactory contextItemFactory,
			IPopupViewModelFactory popupViewModelFactory,
			IFeatureSet featureSet,
			IMainThreadDispatcher mainThreadDispatcher)
		{
			DeviceInfoProvider = deviceInfoProvider;
			ParentsHierarchyAccessorFactory = parentsHierarchyAccessorFactory;
			ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
			ImageProviders = imageProviders;
			DataObjectRepository = dataObjectRepository;
			NavigationHelper = navigationHelper;
			RadialMenuViewModelFactory = radialMenuViewModelFactory;
			WindowManager = windowManager;
			CoreDataObjectFactory = coreDataObjectFactory;
			ParentSearchNavigationFactory = parentSearchNavigationFactory;
			NavigationService = navigationService;
			ContextFactory = contextFactory;
			ContextItemFactory = contextItemFactory;
			PopupViewModelFactory = popupViewModelFactory;
			FeatureSet = featureSet;
			MainThreadDispatcher = mainThreadDispatcher;
		}

		public override void Initialize()
		{
			base.Initialize();

			// Caption is also the title of the parent search and the quick-edit popup, and the
			// label of the validation issue.
			Caption = DefinitionCaption;

			// The button starts out with whatever visibility it has by default;
			// UpdateQuickEditVisibility sets it once an accessor exists.
			ActionButton = new CustomActionButtonViewModel(new AsyncCommand(() =>
			{
				ShowQuickEditPopup();
				return Task.CompletedTask;
			}), CrossImage.FromResource("command_edit"));

			_visibilityConditionToken = VisibilityAggregator.AddConditionFunc(GetVisibility);
		}

		public override async Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);

			// Without a primary data object nothing is set, so _accessor stays null and
			// GetVisibility returns false.
			if (context.TryGetPrimary<IContextItemWithDataObject>(out var dataObjectContextItem) && dataObjectContextItem.DataObject != null)
			{
				_coreDataObject = dataObjectContextItem.DataObject;

				if (dataObjectContextItem.DataObject.Hierarchies.TryGetHierarchy(HierarchyId, out var hierarchy))
				{
					// IsEditing is read once here, so the accessor's editing flag reflects the
					// mode at the time the context is applied.
					_accessor = ParentsHierarchyAccessorFactory.CreateAccessor(hierarchy, IsEditing, GetParentSearchQuery);
					if (_accessor != null)
					{
						_visibilityConditionToken.Reevaluate();
						UpdateQuickEditVisibility();

						// The handler is attached only after the first load, so that load never
						// goes through OnParentsChanged and UpdateList.
						await LoadParentsAsync();
						_accessor.ParentsChanged += OnParentsChanged;
					}
				}
			}
		}

		public override async Task ReloadAsync()
		{
			await base.ReloadAsync();

			// With a null accessor this only clears the list and message; the re-evaluation
			// afterwards then hides the widget.
			await LoadParentsAsync();
			_visibilityConditionToken.Reevaluate();
		}

		private bool IsEditing => GetIsEditing();

		protected bool GetVisibility()
		{
			// Example: in read mode, with no server connection and offline read unavailable,
			// GetIsLoadable is false, so the widget is hidden; in editing mode, visibility depends
			// on GetIsSaveable instead.
			return FeatureSet.ParentsWidget.IsAvailable && (!IsEditing && GetIsLoadable()
			                                                || IsEditing && GetIsSaveable());
		}

		protected virtual bool GetIsEditing()
		{
			// If DefinitionEditable is false, the widget stays in read style even on a form in
			// Edit mode.
			return (Mode == FormState.Edit || _isQuickEditing) && DefinitionEditable;
		}

		private bool GetIsLoadable()
		{
			return _accessor != null && (DeviceInfoProvider.ConnectionToTheServerAvailable
			                             || FeatureSet.PrimaryLinkWidgetOfflineRead.IsAvailable);
		}

		private bool GetIsSaveable()
		{
			return _accessor != null && _coreDataObject.Editable
			                         && _coreDataObject.ObjectTypeDefinition.CanEdit
			                         && (DeviceInfoProvider.ConnectionToTheServerAvailable
			                             || FeatureSet.PrimaryLinkWidgetOfflineEdit.IsAvailable);
		}

		private async Task LoadParentsAsync()
		{
			// Clearing happens before the loadability check, so stale items and the message
			// disappear even when nothing can be loaded.
			ClearList();

			if (_accessor != null && GetIsLoadable())
			{
				await ExecuteWithProgressAsync(async () =>
				{
					await _accessor.LoadAsync();

					PopulateList();
				});
			}
		}

		private void ShowParentSelector(ParentsHierarchyItem hierarchyItem)
		{
			// If the factory returns no request, no navigation happens and the slot stays
			// unchanged.
			var parentSearchDescription = _accessor.GetParentSearchDescription(hierarchyItem);

			var navigationRequest = ParentSearchNavigationFactory.CreateNavigationRequest(OwnerForm, parentSearchDescription, Caption, dismissedEvent =>
			{
				// Runs when the search form is dismissed, with that slot captured so the chosen
				// object is set on the right item.
				return OnParentSelectorDismissedAsync(hierarchyItem, dismissedEvent.Result);
			});

			if (navigationRequest != null)
			{
				NavigationService.Navigate(navigationRequest);
			}
		}

		private async Task OnParentSelectorDismissedAsync(ParentsHierarchyItem hierarchyItem, ModalFormResult modalFormResult)
		{
			// Only a positive result that carries a data object is used; cancellations and other
			// result types change nothing.
			if (modalFormResult?.Type == ModalFormResultType.Positive
			    && modalFormResult.TryGetResultObject<DataObjectResult>(out var dataObjectResult)
			    && dataObjectResult.CoreDataObject != null)
			{
				try
				{
					// The chosen object is fetched again by type and GGUID before it is set. A
					// BackendException from the fetch or the set is swallowed, which leaves the
					// parent unchanged and shows no message.
					var coreDataObject = await DataObjectRepository.GetAsync(dataObjectResult.CoreDataObject.ObjectType, dataObjectResult.CoreDataObject.GGUID);
					await SetParentAsync(hierarchyItem, coreDataObject);
				}
				catch (BackendException)
				{
				}
			}
		}

		private async Task SetParentAsync(ParentsHierarchyItem hierarchyItem, ICoreDataObject parentCoreDataObject)
		{
			if (_accessor != null)
			{
				await _accessor.SetParentAsync(hierarchyItem, parentCoreDataObject);

				UpdateList();
			}
		}

		public CustomActionButtonViewModel ActionButton { get; private set; }

		private void UpdateQuickEditVisibility()
		{
			if (ActionButton != null)
			{
				// The button appears only on read-mode forms and never inside the quick-edit
				// clone, because _isQuickEditing is true there; the object must also be saveable
				// under the current connection and features.
				ActionButton.Visible = !_isQuickEditing
				                       && Mode == FormState.Read
				                       && DefinitionEditable
				                       && GetIsSaveable();
			}
		}

		private void ShowQuickEditPopup()
		{
			// The popup works on a clone of the data object. Its context item is what
			// SaveQuickEditAsync saves, and it is registered under "do" after any entries a
			// subclass adds.
			var quickEditItem = CoreDataObjectFactory.CloneForEditing(_coreDataObject);

			var contextItem = ContextItemFactory.CreateDataObjectContextItem(quickEditItem);
			var quickEditContext = ContextFactory.CreateContext(CreateAdditionalContextEntriesForQuickEditing().Append(
				new ContextEntry("do", contextItem)).ToArray());

			var definition = CloneDefinitionForQuickEditing();
			var quickEditViewModel = CloneWidgetForQuickEditing();
			// After this call the clone's IsEditing depends only on DefinitionEditable, so its
			// list shows edit and empty items.
			quickEditViewModel.SwitchToQuickEditing();

			var buttons = new DialogPopupButton[]
			{
				new DialogPopupAsyncActionButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive, popup => SaveQuickEditAsync(popup, quickEditViewModel, contextItem)),
				new DialogPopupCloseButton(),
			};

			var popupViewModel = PopupViewModelFactory.CreateFromWidget(quickEditViewModel, definition, Caption, buttons, quickEditContext);
			popupViewModel.AutoWidth = false;
			WindowManager.ShowPopup(popupViewModel);
		}

		internal void SwitchToQuickEditing()
		{
			_isQuickEditing = true;
		}

		private async Task SaveQuickEditAsync(PopupViewModel popupViewModel,
			ParentsListViewModelBase quickEditViewModel,
			IDataObjectContextItem contextItem)
		{
			// The clone is validated, not this widget. The first Error-level issue is shown and
			// the popup stays open; warnings do not block saving.
			var issues = await quickEditViewModel.ValidateAsync();

			var issue = issues.FirstOrDefault(i => i.Level == ValidationIssueLevel.Error);
			if (issue != null)
			{
				WindowManager.ShowDialog(Strings.ErrorTitle, issue.Message);
				return;
			}

			try
			{
				await contextItem.SaveAsync();

				// The popup closes only after a successful save; a failure is logged, an error
				// dialog is shown and the popup stays open.
				popupViewModel?.Close();
			}
			catch (Exception exception)
			{
				Logger.Error("Failed saving parents in the quick edit popup.", exception);
				await WindowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageSaveFailed);
			}
		}

		/// <summary>
		/// By default no extra entries are added; overrides yield entries that come before the "do"
		/// entry in the quick-edit context.
		/// </summary>
		protected virtual IEnumerable<ContextEntry> CreateAdditionalContextEntriesForQuickEditing()
		{
			yield break;
		}

		public ObservableCollection<ParentsListItemViewModel> Items
		{
			get { return _items; }
			set
			{
				// Mandatory flags on empty items are refreshed before the change is announced, so
				// bound views and validation see current values.
				_items = value;
				UpdateMandatoryStates();
				OnPropertyChanged(nameof(Items));
			}
		}

		private void UpdateList()
		{
			// Clearing and rebuilding run in one dispatcher call, so the list is refilled from the
			// accessor's current state.
			MainThreadDispatcher.Invoke(() =>
			{
				Items.Clear();
				Message = null;

				PopulateList();
			});
		}

		private void ClearList()
		{
			MainThreadDispatcher.Invoke(() =>
			{
				Items.Clear();
				Message = null;
			});
		}

		private void SetListItems(IEnumerable<ParentsListItemViewModel> listItemViewModels)
		{
			MainThreadDispatcher.Invoke(() =>
			{
				Items = new ObservableCollection<ParentsListItemViewModel>(listItemViewModels);
			});
		}

		private void PopulateList()
		{
			// In read mode with no parents, only the info message is set and the items stay empty.
			// In editing mode the displayed items are always listed, so empty slots can be filled.
			if (!IsEditing && !_accessor.HasParents)
			{
				Message = new MassDataMessage(MassDataMessageType.Info, Strings.ParentsWidgetNoParentText);
				return;
			}

			// The index overload of Select provides each item's position for indentation. Because
			// Select is deferred, CreateListItem actually runs when SetListItems builds the
			// collection inside the dispatcher call.
			var items = _accessor.GetDisplayedItems().Select(CreateListItem);

			SetListItems(items);
		}

		private ParentsListItemViewModel CreateListItem(ParentsHierarchyItem hierarchyItem, int index)
		{
			var indentLevel = CalculateIndentLevel(index);

			// While editing, a filled slot becomes an edit item with a remove callback and an
			// empty slot becomes an empty item; in read mode every displayed item becomes a read
			// item.
			if (IsEditing)
			{
				if (hierarchyItem.Parent != null)
				{
					return CreateItemForEditing(hierarchyItem, indentLevel);
				}

				return CreateEmptyItemForEditing(hierarchyItem, indentLevel);
			}

			return CreateItemForViewing(hierarchyItem, indentLevel);
		}

		private int CalculateIndentLevel(int index)
		{
			if (!IndentingEnabled)
			{
				return 0;
			}

			return index;
		}

		protected void UpdateMandatoryStates()
		{
			if (Items == null)
			{
				return;
			}

			// Only empty items carry a Mandatory flag, because a filled slot already satisfies its
			// definition.
			foreach (var emptyItemViewModel in Items.OfType<ParentsListEmptyItemViewModel>())
			{
				emptyItemViewModel.Mandatory = IsParentDefinitionMandatory(emptyItemViewModel.ParentDefinition);
			}
		}

		protected virtual bool IsParentDefinitionMandatory(ICoreHierarchicalParentDefinition parentDefinition)
		{
			if (parentDefinition == null)
			{
				return false;
			}

			return parentDefinition.Mandatory;
		}

		private ParentsListItemViewModel CreateItemForViewing(ParentsHierarchyItem hierarchyItem, int indentLevel)
		{
			return new ParentsListParentItemReadViewModel(hierarchyItem, CreateItemIcon(hierarchyItem), indentLevel);
		}

		private ParentsListItemViewModel CreateItemForEditing(ParentsHierarchyItem hierarchyItem, int indentLevel)
		{
			return new ParentsListParentItemEditViewModel(hierarchyItem, CreateItemIcon(hierarchyItem), indentLevel, RemoveItemAsync);
		}

		private ParentsListItemViewModel CreateEmptyItemForEditing(ParentsHierarchyItem hierarchyItem, int indentLevel)
		{
			// Falls back to the object type's Name when the type definition is unknown or its
			// singular display name is null or empty.
			var displayName = hierarchyItem.ParentDefinition.ObjectType.Name;

			if (ObjectTypeDefinitionRepository.TryGetObjectTypeDefinition(hierarchyItem.ParentDefinition.ObjectType, out var objectTypeDefinition)
			    && !string.IsNullOrEmpty(objectTypeDefinition.DisplayNameSingular))
			{
				displayName = objectTypeDefinition.DisplayNameSingular;
			}

			return new ParentsListEmptyItemViewModel(hierarchyItem, displayName, CreateItemIcon(hierarchyItem), indentLevel);
		}

		private ICrossImage CreateItemIcon(ParentsHierarchyItem hierarchyItem)
		{
			CrossIcon icon;

			// Returns null when the object type has no definition. A set parent gets an icon built
			// for that parent's Guid, while an empty slot gets the type's generic record icon.
			if (ObjectTypeDefinitionRepository.TryGetObjectTypeDefinition(hierarchyItem.ParentDefinition.ObjectType, out var objectTypeDefinition))
			{
				if (hierarchyItem.Parent != null)
				{
					icon = CrossDataObjectIcon.Create(objectTypeDefinition, hierarchyItem.Parent.Guid);
				}
				else
				{
					icon = objectTypeDefinition.Icons.RecordIcon;
				}
			}
			else
			{
				return null;
			}

			return ImageProviders.GetIconImage(icon, IconImageOptions.Default);
		}

		public IAsyncCommand ItemSelectedCommand
		{
			get
			{
				// Each read of this property creates a new command around ItemSelectedAsync.
				return new AsyncCommand<ParentsListItemViewModel>(ItemSelectedAsync);
			}
		}

		public IAsyncCommand OpenRadialMenuCommand
		{
			get
			{
				return new AsyncCommand<OpenRadialMenuForItemParameter>(OpenRadialMenuAsync);
			}
		}

		private async Task ItemSelectedAsync(ParentsListItemViewModel itemViewModel)
		{
			// Read items open the parent, while edit and empty items both open the parent search
			// for their slot; any other item type does nothing.
			switch (itemViewModel)
			{
				case ParentsListParentItemReadViewModel parentItemReadViewModel:
					await NavigateToParentAsync(parentItemReadViewModel.Parent);
					break;
				case ParentsListParentItemEditViewModel parentItemEditViewModel:
					await SelectParentAsync(parentItemEditViewModel.HierarchyItem);
					break;
				case ParentsListEmptyItemViewModel emptyItemViewModel:
					await SelectParentAsync(emptyItemViewModel.HierarchyItem);
					break;
			}
		}

		private async Task NavigateToParentAsync(ICoreHierarchicalParent parent)
		{
			// The full data object is loaded by type and Guid before navigating, because the list
			// item only holds the hierarchy parent.
			var dataObject = await DataObjectRepository.GetAsync(parent.ObjectType, parent.Guid);
			NavigationHelper.NavigateTo(dataObject);
		}

		private Task SelectParentAsync(ParentsHierarchyItem hierarchyItem)
		{
			ShowParentSelector(hierarchyItem);
			return Task.CompletedTask;
		}

		private async Task RemoveItemAsync(ParentsListParentItemEditViewModel itemViewModel)
		{
			// The editing and saveability checks are repeated here because the state may have
			// changed since the item was built. InvalidHierarchyModificationException is
			// swallowed, and the list is still rebuilt so it matches the accessor.
			if (IsEditing && GetIsSaveable())
			{
				try
				{
					await _accessor.RemoveParentAsync(itemViewModel.HierarchyItem);
				}
				catch (InvalidHierarchyModificationException)
				{
				}

				UpdateList();
			}
		}

		private async Task OpenRadialMenuAsync(OpenRadialMenuForItemParameter parameter)
		{
			// Only read items open a radial menu; edit and empty items are ignored.
			if (parameter != null && parameter.TryGetItem<ParentsListParentItemReadViewModel>(out var itemViewModel))
			{
				await RadialMenuViewModelFactory.ShowForDataObjectReferenceListItemAsync(WindowManager, CoreDataObjectFactory, OwnerForm, this,
					itemViewModel, itemViewModel.Parent.ObjectType, itemViewModel.Parent.Guid, parameter);
			}
		}

		public Task<IEnumerable<ValidationIssue>> ValidateAsync()
		{
			// Validation is synchronous; the result is only wrapped in a completed task.
			return Task.FromResult(GetValidationIssues());
		}

		private IEnumerable<ValidationIssue> GetValidationIssues()
		{
			// At most one issue is yielded, however many mandatory slots are empty, and it is
			// labelled with Caption.
			if (Items.Any(item => item is ParentsListEmptyItemViewModel emptyItemViewModel && emptyItemViewModel.Mandatory))
			{
				yield return new ValidationIssue(Caption, ValidationIssueLevel.Error, Strings.SublabelForSkippedMandatoryField);
			}
		}

		private void OnParentsChanged(object sender, CoreHierarchicalParentsChangedEventArgs eventArgs)
		{
			UpdateList();
		}

		public override void OnUnload()
		{
			// The handler is detached before Unload and the field is nulled, so later loads or
			// saves see no accessor.
			if (_accessor != null)
			{
				_accessor.ParentsChanged -= OnParentsChanged;
				_accessor.Unload();
				_accessor = null;
			}

			base.OnUnload();
		}
	}
}

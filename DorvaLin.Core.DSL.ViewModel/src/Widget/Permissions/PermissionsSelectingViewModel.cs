/*
 * Shows the direct permissions of a data object as a list of items and lets the user add, replace
 * or remove owners through a selector popup. ApplyContext binds to the object's permission
 * collection, its organizer and its object type, then asks the subclass to build items, which come
 * back through SetPermissionItemViewModels; every later collection change rebuilds them. Edits go
 * through ApplySelectionToPermissions in one batch, which rewrites the permissions handled here
 * while keeping roles this widget does not manage. Conflict checks are scheduled through a delayed
 * executor, and OnUnload detaches every handler ApplyContext attached.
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
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Lists;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Invitation;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Permission.ForeignAccess;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    /// <summary>
    /// Base for permission list widgets. Subclasses decide which permissions they handle, how a
    /// chosen item becomes a Permission and how items are built from the collection. The instance
    /// also acts as the validator's target and as the remover for its own items.
    /// </summary>
    public abstract class PermissionsSelectingViewModel : WidgetViewModel, IInternalPermissionEditListViewModel, IPermissionSelectingViewModelValidatorTarget, IPermissionItemRemover
    {
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IWindowManager _windowManager;
        private readonly IFeatureSet _featureSet;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IPermissionConflictChecker _permissionConflictChecker;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        /// <summary>
        /// The object's direct permission collection, or an empty new collection when no data
        /// object was found; null until ApplyContext assigns it.
        /// </summary>
        private IPermissionCollection _permissions;
        /// <summary>
        /// Set only when the external organizer entry is an internal owner; that owner is then
        /// disabled in the selector and cannot be removed from the list.
        /// </summary>
        private GUID _organizerGuid;
        private readonly IDelayedExecutor _delayedExecutor;
        private readonly ICustomPopupFactory _customPopupFactory;
        private readonly Func<PermissionSelectorViewModelBase> _selectorFactory;
        protected readonly ISession Session;
        protected readonly IPermissionDecision PermissionDecision;
        protected readonly IPermissionValidator PermissionValidator;
        protected readonly IPermissionItemFactory PermissionItemFactory;
        /// <summary>
        /// Recomputed in SetItems; when true, the selector's NeedAtLeastOneSelected is turned off
        /// in StartPermissionSelector.
        /// </summary>
        private bool _containsParticipantWhichDoesNotHaveRightForObjectType;

        protected PermissionsSelectingViewModel(
            IPermissionOwnerRepository permissionOwnerRepository,
            ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IWindowManager windowManager,
            ISession session,
            IPermissionValidator permissionValidator,
            IFeatureSet featureSet,
            IMainThreadDispatcher mainThreadDispatcher,
            IPermissionDecision permissionDecision,
            IPermissionItemFactory permissionItemFactory,
            IPermissionConflictChecker permissionConflictChecker,
            IDelayedExecutorFactory delayedExecutorFactory,
            IRadialMenuViewModelFactory radialMenuViewModelFactory,
            ICustomPopupFactory customPopupFactory,
            Func<PermissionSelectorViewModelBase> selectorFactory,
            AccessRight accessRight)
        {
            _permissionOwnerRepository = permissionOwnerRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _windowManager = windowManager;
            Session = session;
            PermissionValidator = permissionValidator;
            _featureSet = featureSet;
            _mainThreadDispatcher = mainThreadDispatcher;
            PermissionDecision = permissionDecision;
            PermissionItemFactory = permissionItemFactory;
            _permissionConflictChecker = permissionConflictChecker;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _customPopupFactory = customPopupFactory;
            _selectorFactory = selectorFactory;
            AccessRight = accessRight;
            // Every conflict-check request goes through this executor, created with
            // CheckConflictsAsync and a delay argument of 300; OnUnload cancels it.
            _delayedExecutor = delayedExecutorFactory.CreateDelayedExecutor(CheckConflictsAsync, 300);
            // The validator is handed this instance here and again before each later use, so its
            // answers such as NeedAtLeastOneSelected are computed against this widget.
            PermissionValidator.TakeViewModel(this);
        }

        public AccessRight AccessRight { get; }

        /// <summary>
        /// A new command is built on every read; running it opens the selector popup with the
        /// subclass caption as title.
        /// </summary>
        public ICommand ChangePermissionsCommand
        {
            get { return new SimpleCommand(StartAddDialog); }
        }

        private ObservableCollection<PermissionsItemViewModel> _items = new ObservableCollection<PermissionsItemViewModel>();

        public IReadOnlyList<IInternalPermissionItemViewModel> Items => _items;

        public IEnumerable<Permission> Permissions => _permissions;

        /// <summary>
        /// Taps on items that are not PermissionsItemViewModel do nothing because of the
        /// null-conditional cast.
        /// </summary>
        public ICommand<IInternalPermissionItemViewModel> ItemSelected
        {
            get
            {
                return new SimpleCommand<IInternalPermissionItemViewModel>(item =>
                {
                    (item as PermissionsItemViewModel)?.OnTap();
                });
            }
        }

        /// <summary>
        /// Recomputed on every read, and empty unless the per-object-type owner feature is
        /// available.
        /// </summary>
        public IEnumerable<Permission> NonDeletableParticipants => GetNonDeletableParticipants();

        public string ChangePermissionsButtonIcon { get; } = "item_icon_add";

        public TranslationProperty ChangePermissionsButtonCaption { get; } = Strings.Add;

        public bool ConflictCheckingAllowed { get; set; } = true;

        public abstract TranslationProperty Caption { get; }

        /// <summary>
        /// ShouldForbidRemovingOf forbids all removal while read-only, so a change here recomputes
        /// removability and tells the view Items changed.
        /// </summary>
        public override bool Readonly
        {
            get { return base.Readonly; }
            set
            {
                base.Readonly = value;
                UpdateIsRemovingAvailable();
                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Refreshes IsRemovingAvailable and registers this instance as remover on each current
        /// item. With the per-object-type feature on, an item's owner must also hold the right for
        /// the current object type, so an owner lacking it stays unremovable even in edit mode.
        /// </summary>
        private void UpdateIsRemovingAvailable()
        {
            if (_items == null)
            {
                return;
            }

            PermissionValidator.TakeViewModel(this);
            foreach (var item in _items.ToList())
            {
                if (_featureSet.PermissionOwnersByObjectTypeFeature.IsAvailable)
                {
                    item.IsRemovingAvailable = !ShouldForbidRemovingOf(item) && item.Object.HasRightForObjectType(_objectTypeName);
                }
                else
                {
                    item.IsRemovingAvailable = !ShouldForbidRemovingOf(item);
                }
                item.PermissionItemRemover = this;
            }
        }

        /// <summary>
        /// Removal is forbidden while read-only, for disabled owners (the organizer and owners
        /// holding unmanaged roles), for the organizer, and for the last required owner. Overrides
        /// may add further conditions.
        /// </summary>
        protected virtual bool ShouldForbidRemovingOf(PermissionsItemViewModelBase permissionsItemViewModel)
        {
            if (Readonly)
            {
                return true;
            }

            if (GetDisabledGuids().Contains(permissionsItemViewModel.Object.GGUID))
            {
                return true;
            }

            if (_organizerGuid != null && permissionsItemViewModel.Object.GGUID == _organizerGuid)
            {
                return true;
            }

            return IsLastNonRemovableItem(permissionsItemViewModel);
        }

        /// <summary>
        /// Only when the validator requires a selection does this look at permissions that are both
        /// handled here and part of the validator's required set. If TryGetSingle finds a single
        /// one and it belongs to this item's owner, the item is the last required one and must
        /// stay.
        /// </summary>
        private bool IsLastNonRemovableItem(PermissionsItemViewModelBase permissionsItemViewModel)
        {
            if (!PermissionValidator.NeedAtLeastOneSelected)
            {
                return false;
            }

            return Permissions
                .Where(IsHandledByMe)
                .Where(IsPartOfAtLeastOneOf)
                .TryGetSingle(out var permissionOfCurrentUser) && permissionsItemViewModel.OwnerGuid == permissionOfCurrentUser.RightOwnerGguid;
        }

        /// <summary>
        /// False when Items is null or empty, because the lifted comparison of a null count with 0
        /// yields false.
        /// </summary>
        protected bool HasItems => Items?.Count > 0;

        private void StartAddDialog()
        {
            StartPermissionSelector(PermissionSelectorDialogCaption);
        }

        /// <summary>
        /// Builds the selector from current state, with preselected owners taken from the items
        /// plus the disabled owners and the required-selection rules. It then shows the selector in
        /// a dialog whose OK button copies the selection back through SaveSelection; the close
        /// button closes without saving.
        /// </summary>
        private void StartPermissionSelector(TranslationProperty title)
        {
            PermissionValidator.TakeViewModel(this);
            var selectorWidgetViewModel = _selectorFactory();
            selectorWidgetViewModel.Parameters = new PermissionSelectorParameters
            {
                ConflictCheckingAllowed = ConflictCheckingAllowed,
                CoreDataObject = CoreDataObject,
                ObjectTypeName = _objectTypeName,
                OwnerGuidsToLeaveOneUnselected = GetOwnerGuidsToLeaveAtLeastOneUnselected(),
                // if one or more participants don't have the right objecttype, the permissionassignment form is opened, 
                // attendees cannot be selected in this form because the objecttype is wrong, so even if validation tells to leave at 
                // least one unselected, this must be overridden in this scenario
                NeedAtLeastOneSelected = PermissionValidator.NeedAtLeastOneSelected && !_containsParticipantWhichDoesNotHaveRightForObjectType,
                DisabledOwnerGuids = GetDisabledGuids(),
                Right = AccessRight.PermissionRight,
                SelectedOwnerGuids = new List<GUID>(_items.Select(item => item.OwnerGuid))
            };

            var popupButton = new List<DialogPopupButton>();

            // The selector instance is captured, so the OK handler reads the selection the user
            // left in it.
            Action onClick = () => { SaveSelection(selectorWidgetViewModel); };
            popupButton.Add(new DialogPopupActionButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive, onClick, PopupClosingStrategy.CloseAfterAction));
            popupButton.Add(new DialogPopupCloseButton());

            var customFormContent = new PermissionSelectorFormContent(selectorWidgetViewModel);
            _customPopupFactory.CreateDialogPopup(customFormContent, title, popupButton).Show();
        }

        /// <summary>
        /// Collects disabled owner guids through the overridable hook into a fresh list on each
        /// call.
        /// </summary>
        private IReadOnlyList<GUID> GetDisabledGuids()
        {
            var disabledGuids = new List<GUID>();
            OnCollectDisabledGuids(disabledGuids);
            return disabledGuids;
        }

        /// <summary>
        /// Default disabled set: the internal organizer, plus the owner of each permission whose
        /// role is non-empty and is neither a participant nor an invited role. An owner with
        /// several such permissions appears once per permission.
        /// </summary>
        protected virtual void OnCollectDisabledGuids(List<GUID> disabledGuids)
        {
            if (_organizerGuid != null)
            {
                disabledGuids.Add(_organizerGuid);
            }

            if (Permissions == null)
            {
                return;
            }

            var disabledOwnerGuids = Permissions.Where(PermissionHasNonManagedRole).Select(permission => permission.RightOwnerGguid);
            disabledGuids.AddRange(disabledOwnerGuids);
        }

        /// <summary>
        /// A role is non-managed when its tag gives a non-empty role that the decision service
        /// reports as neither participant nor invited for the current object type.
        /// </summary>
        private bool PermissionHasNonManagedRole(Permission permission)
        {
            return !PermissionRole.CreateFromTag(permission.Role).IsEmpty && !PermissionDecision.HasParticipantRole(_objectTypeName, permission) && !PermissionDecision.HasInvitedRole(_objectTypeName, permission);
        }

        /// <summary>
        /// Returns the owners of permissions in the validator's required set, but only when the
        /// validator does not itself require a selection. With no collection, or when a selection
        /// is required, the result is empty.
        /// </summary>
        private IReadOnlyList<GUID> GetOwnerGuidsToLeaveAtLeastOneUnselected()
        {
            if (_permissions == null)
            {
                return Array.Empty<GUID>();
            }

            PermissionValidator.TakeViewModel(this);
            if (PermissionValidator.NeedAtLeastOneSelected)
            {
                return Array.Empty<GUID>();
            }

            return _permissions.Where(IsPartOfAtLeastOneOf).Select(p => p.RightOwnerGguid).ToList();
        }

        private bool IsPartOfAtLeastOneOf(Permission permission)
        {
            PermissionValidator.TakeViewModel(this);
            return PermissionValidator.IsPartOfAtLeastOneOf(CoreDataObject, permission);
        }

        /// <summary>
        /// Copies the widget's form mode onto each item.
        /// </summary>
        private void SetModeFor(IEnumerable<PermissionsItemViewModelBase> participantItemViewModels)
        {
            foreach (var participantItemViewModel in participantItemViewModels)
            {
                participantItemViewModel.Mode = Mode;
            }
        }

        /// <summary>
        /// Takes the ticked entries of the selector's full list and applies them as the complete
        /// new selection.
        /// </summary>
        private void SaveSelection(PermissionSelectorViewModelBase permissionSelectorViewModel)
        {
            ApplySelectionToPermissions(GetSelectedPermissions(permissionSelectorViewModel));
        }

        private static IEnumerable<PermissionsItemViewModelBase> GetSelectedPermissions(PermissionSelectorViewModelBase permissionSelectorViewModel)
        {
            return permissionSelectorViewModel.FullList.Where(userSelectorItemViewModel => userSelectorItemViewModel.IsSelected).ToList();
        }

        /// <summary>
        /// Rewrites the collection in one batch. Non-deletable participants and preserved roles are
        /// read first, before any deletion changes the collection. Then permissions handled here
        /// are dropped, any remaining permissions of the chosen owners are removed, new ones are
        /// created for each chosen owner, owners lacking the object-type right are restored, and
        /// validation runs on the result.
        /// </summary>
        public void ApplySelectionToPermissions(IEnumerable<PermissionsItemViewModelBase> newPermissions)
        {
            _permissions.BatchChange(() =>
            {
                // Materialised once, so deletion and creation see the same owners.
                var participantItemViewModelList = newPermissions.ToList();
                var notDeletableParticipants = GetNonDeletableParticipants();
                var roles = CreateRolesDictionary();

                DeletePermissionsHandledByMe(_permissions);
                DeletePermissions(participantItemViewModelList, _permissions);
                AddPermissionsHandledByMe(participantItemViewModelList, roles);
                AddNonDeletableParticipants(notDeletableParticipants);

                PermissionValidator.TakeViewModel(this);
                PermissionValidator.ApplyAdditionalValidation(CoreDataObject?.ObjectType, _permissions);
            });
        }

        /// <summary>
        /// Maps each owner to the roles of its non-managed permissions so those roles survive the
        /// rewrite; for example (A, X), (A, Y) and (B, Z) give A → [X, Y] and B → [Z].
        /// </summary>
        private Dictionary<GUID, List<PermissionRole>> CreateRolesDictionary()
        {
            var rolesToSave = _permissions.Where(PermissionHasNonManagedRole);
            var dictContainingPermissionRolesOfParticipants = new Dictionary<GUID, List<PermissionRole>>();
            foreach (var role in rolesToSave)
            {
                if (dictContainingPermissionRolesOfParticipants.ContainsKey(role.RightOwnerGguid))
                {
                    dictContainingPermissionRolesOfParticipants[role.RightOwnerGguid].Add(PermissionRole.CreateFromTag(role.Role));
                }
                else
                {
                    dictContainingPermissionRolesOfParticipants[role.RightOwnerGguid] = new List<PermissionRole> { PermissionRole.CreateFromTag(role.Role) };
                }
            }
            return dictContainingPermissionRolesOfParticipants;
        }

        /// <summary>
        /// Adds back only those captured permissions that Except does not find in the rewritten
        /// collection.
        /// </summary>
        private void AddNonDeletableParticipants(IEnumerable<Permission> notDeletableParticipants)
        {
            var additionalPermissions = notDeletableParticipants.Except(_permissions);
            _permissions.AddRange(additionalPermissions.ToList());
        }

        /// <summary>
        /// With the per-object-type feature on, takes for each listed item whose owner lacks the
        /// right for this object type the first permission of that owner. These permissions are
        /// restored after every selection change.
        /// </summary>
        private IEnumerable<Permission> GetNonDeletableParticipants()
        {
            var notDeletableParticipants = new List<Permission>();

            if (!_featureSet.PermissionOwnersByObjectTypeFeature.IsAvailable)
            {
                return notDeletableParticipants;
            }

            foreach (var item in _items)
            {
                if (!item.Object.HasRightForObjectType(_objectTypeName))
                {
                    var permission = _permissions.Where(p => p.RightOwnerGguid.Equals(item.Object.GGUID)).FirstOrDefault();

                    if (permission != null)
                    {
                        notDeletableParticipants.Add(permission);
                    }
                }
            }

            return notDeletableParticipants;
        }

        private void AddPermissionsHandledByMe(IEnumerable<PermissionsItemViewModelBase> newPermissions, Dictionary<GUID, List<PermissionRole>> roles)
        {
            _permissions.AddRange(CreatePermissions(newPermissions, roles).ToList());
        }

        /// <summary>
        /// Lazily yields one permission per stored role, with its role tag set, for owners found in
        /// the roles map, and one default permission for every other owner. For example, owner A
        /// with [X, Y] yields two permissions and owner C yields one.
        /// </summary>
        private IEnumerable<Permission> CreatePermissions(IEnumerable<PermissionsItemViewModelBase> newPermissions, Dictionary<GUID, List<PermissionRole>> roles)
        {
            foreach (var newPermission in newPermissions)
            {
                if (roles.ContainsKey(newPermission.Object.GGUID))
                {
                    var storedPermissionRoles = roles[newPermission.Object.GGUID];
                    foreach (var role in storedPermissionRoles)
                    {
                        var permission = CreatePermissionFor(newPermission);
                        permission.Role = role.ToTag();
                        yield return permission;
                    }
                }
                else
                {
                    yield return CreatePermissionFor(newPermission);
                }
            }
        }

        /// <summary>
        /// Subclass hook that turns a chosen item into a new permission; CreatePermissions sets the
        /// role afterwards when one was stored.
        /// </summary>
        public abstract Permission CreatePermissionFor(PermissionsItemViewModelBase permissionSelectorItemViewModel);

        /// <summary>
        /// Removes every permission whose owner is among the chosen items, whether or not it is
        /// handled here, so those owners are recreated without leftover entries.
        /// </summary>
        private void DeletePermissions(IEnumerable<PermissionsItemViewModelBase> newPermissions, IPermissionCollection permissions)
        {
            var guidsForDelete = newPermissions.Select(newPermission => newPermission.Object.GGUID).ToList();
            var permissionsForDeletion = permissions.Where(permission => guidsForDelete.Contains(permission.RightOwnerGguid)).ToList();
            permissions.RemoveRange(permissionsForDeletion);
        }

        /// <summary>
        /// Keeps only the permissions not handled here by replacing the collection's contents with
        /// them.
        /// </summary>
        private void DeletePermissionsHandledByMe(IPermissionCollection permissions)
        {
            var notMineAnymore = permissions.Where(p => !IsHandledByMe(p)).ToList();
            permissions.Replace(notMineAnymore);
        }

        /// <summary>
        /// Decides which permissions belong to this widget; those are dropped and rebuilt on every
        /// selection change.
        /// </summary>
        public abstract bool IsHandledByMe(Permission p);

        protected abstract string PermissionSelectorDialogCaption { get; }

        public abstract bool ChangePermissionsButtonVisible { get; }

        protected ObjectTypeName _objectTypeName { get; private set; }

        protected ICoreDataObject CoreDataObject { get; private set; }

        protected bool ObjectTypeIsAppointment => _objectTypeName == (ObjectTypeName)"APPOINTMENT";

        /// <summary>
        /// Binds to the primary data object's permissions, organizer and object type, and listens
        /// for foreign-access changes. If the widget is already unloaded it stops there. Otherwise
        /// it makes sure a collection exists, validates new objects in edit mode, builds the items,
        /// schedules a conflict check, and subscribes to permission changes and to start and end
        /// date changes.
        /// </summary>
        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            if (context.TryGetPrimary(out IContextItemWithDataObject dataObjectItem))
            {
                CoreDataObject = dataObjectItem.DataObject;
            }

            if (CoreDataObject != null)
            {
                _permissions = CoreDataObject.Permissions.Direct.AsPermissionCollection;

                var organizerEntry = CoreDataObject.Permissions.External.Organizer;
                if (organizerEntry != null && organizerEntry.IsInternalOwner)
                {
                    _organizerGuid = organizerEntry.OwnerGuid;
                }

                _objectTypeName = CoreDataObject.ObjectType.Name;

                CoreDataObject.Permissions.ForeignAccess.Changed += OnForeignAccessChanged;
            }

            if (IsUnloaded)
            {
                return;
            }

            if (_permissions == null)
            {
                _permissions = new PermissionCollection();
            }

            // Runs before the change handler is attached, so any change the validator makes here
            // does not trigger an extra rebuild before InitializeItemsFrom.
            if (OwnerForm.Mode == FormState.Edit && CoreDataObject?.IsNew == true)
            {
                PermissionValidator.ApplyAdditionalValidation(CoreDataObject?.ObjectType, _permissions);
            }

            InitializeItemsFrom(_permissions);
            CheckConflictsDelayed();
            // Attached after the first build; each later collection change rebuilds all items.
            _permissions.CollectionChanged += OnPermissionsChanged;

            if (CoreDataObject != null)
            {
                // Start or end edits schedule a new conflict check.
                CoreDataObject[FieldNames.Appointment.Start].ValueChanged += OnDateChanged;
                CoreDataObject[FieldNames.Appointment.End].ValueChanged += OnDateChanged;
            }
        }

        /// <summary>
        /// Only removability is refreshed here; the items are not rebuilt.
        /// </summary>
        private void OnForeignAccessChanged(ICoreDataObject coreDataObject, CoreForeignAccessPermissionsChangedEventArgs eventArgs)
        {
            UpdateIsRemovingAvailable();
        }

        private void OnPermissionsChanged(object sender, EventArgs e)
        {
            InitializeItemsFrom(_permissions);
        }

        /// <summary>
        /// Subclass hook called from ApplyContext and on every collection change;
        /// SetPermissionItemViewModels receives the items it builds.
        /// </summary>
        protected abstract void InitializeItemsFrom(IPermissionCollection permissions);

        /// <summary>
        /// Applies external invitation statuses, sorts the items by their own ordering and sets
        /// IsOpenable. It then swaps the new list in on the main thread and schedules a conflict
        /// check for it.
        /// </summary>
        internal void SetPermissionItemViewModels(IEnumerable<PermissionsItemViewModel> permissionItemViewModels)
        {
            var permissionItemViewModelList = permissionItemViewModels.ToList();

            PermissionInvitationUtils.ApplyExternalInvitationStatuses(CoreDataObject, permissionItemViewModelList);
            permissionItemViewModelList.Sort();
            SetOpenableForItems(permissionItemViewModelList);

            // Both the swap and its property-change notification happen through the main thread
            // dispatcher.
            _mainThreadDispatcher.Invoke(() =>
            {
                SetItems(new ObservableCollection<PermissionsItemViewModel>(permissionItemViewModelList));
            });

            CheckConflictsDelayed();
        }

        /// <summary>
        /// Replaces the collection as a whole rather than editing it. It then recomputes
        /// removability, the missing-object-type-right flag and each item's mode, notifies the view
        /// and shows the widget.
        /// </summary>
        internal void SetItems(ObservableCollection<PermissionsItemViewModel> newItems)
        {
            _items = newItems;
            UpdateIsRemovingAvailable();
            _containsParticipantWhichDoesNotHaveRightForObjectType = _items.Any(vm => !vm.Object.HasRightForObjectType(_objectTypeName));
            SetModeFor(_items);

            OnPropertyChanged(nameof(Items));

            Visibility = true;
        }

        /// <summary>
        /// One value applies to every item: openable when conflict checking is allowed both here
        /// and by the checker for this object, or when a new object is being edited.
        /// </summary>
        private void SetOpenableForItems(List<PermissionsItemViewModel> permissionItemViewModelList)
        {
            bool isOpenable = (ConflictCheckingAllowed && _permissionConflictChecker.ConflictCheckingAllowed(CoreDataObject)) || (Mode == FormState.Edit && CoreDataObject?.IsNew == true);
            foreach (var viewModel in permissionItemViewModelList)
            {
                viewModel.IsOpenable = isOpenable;
            }
        }

        private void OnDateChanged(object sender, ValueChangedEventArgs eventargs)
        {
            CheckConflictsDelayed();
        }

        private void CheckConflictsDelayed()
        {
            _delayedExecutor.ExecuteDelayed();
        }

        /// <summary>
        /// Runs from the delayed executor. It skips the check when checking is off or the widget is
        /// unloaded; otherwise it passes the current items and the form's progress tracker to the
        /// checker with the executor's cancellation token.
        /// </summary>
        private async Task CheckConflictsAsync(CancellationToken cancellationToken)
        {
            if (ConflictCheckingAllowed && !IsUnloaded)
            {
                await _permissionConflictChecker.UpdateConflictsAsync(CoreDataObject, Items.ToList(), OwnerForm.ProgressTracker, cancellationToken);
            }
        }

        /// <summary>
        /// Detaches each handler ApplyContext attached and cancels a pending conflict check, so
        /// later events do not reach an unloaded widget.
        /// </summary>
        public override void OnUnload()
        {
            base.OnUnload();

            if (_permissions != null)
            {
                _permissions.CollectionChanged -= OnPermissionsChanged;
            }

            if (CoreDataObject != null)
            {
                CoreDataObject[FieldNames.Appointment.End].ValueChanged -= OnDateChanged;
                CoreDataObject[FieldNames.Appointment.Start].ValueChanged -= OnDateChanged;
                CoreDataObject.Permissions.ForeignAccess.Changed -= OnForeignAccessChanged;
            }

            _delayedExecutor?.Cancel();
        }

        /// <summary>
        /// Removes the item locally, then applies the remaining items as the full selection, which
        /// rewrites the collection in one batch.
        /// </summary>
        public void RequestRemovalOf(PermissionsItemViewModel permissionsItemViewModel)
        {
            _items.Remove(permissionsItemViewModel);
            ApplySelectionToPermissions(_items);
        }

        public override void OnShownAgain()
        {
            base.OnShownAgain();

            // Listing permissions requires a running FormContext, which exists only in readonly state.
            // In any other mode, we can't list permissions, because the form gets unloaded
            // when the SelectionManager returns to this form after a selection operation.
            if (Mode == FormState.Read)
            {
                CheckConflictsDelayed();
            }
        }

        /// <summary>
        /// Wraps the selector widget as the only root widget of a content-style custom form; its
        /// lifecycle callbacks do nothing.
        /// </summary>
        private class PermissionSelectorFormContent : ICustomFormContent
        {
            private readonly WidgetViewModel _widgetViewModel;

            public PermissionSelectorFormContent(WidgetViewModel widgetViewModel)
            {
                _widgetViewModel = widgetViewModel;
            }

            public void Configure(ICustomFormConfigurator configurator)
            {
                configurator
                    .WithStyle(FormStyle.Content)
                    .WithRootWidget(() =>
                    {
                        configurator.AddWidget(_widgetViewModel);
                    });
            }

            public void OnFormCreated(ICustomForm customForm)
            {
            }

            public void OnFormUnloading()
            {
            }
        }

        /// <summary>
        /// A new command is built per read; it opens a radial menu only for items whose user object
        /// has an address record.
        /// </summary>
        public IAsyncCommand OpenRadialMenuCommand
        {
            get
            {
                return new AsyncCommand<OpenRadialMenuForItemParameter>(OpenRadialMenuAsync);
            }
        }

        /// <summary>
        /// If any check fails, including a missing Address object type, no menu is shown and
        /// nothing is reported.
        /// </summary>
        private async Task OpenRadialMenuAsync(OpenRadialMenuForItemParameter parameter)
        {
            if (parameter != null && parameter.TryGetItem(out PermissionsItemViewModel itemViewModel))
            {
                if (itemViewModel.Object is IUserObject userObject && userObject.HasAddress)
                {
                    if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out ObjectType objectType))
                    {
                        await _radialMenuViewModelFactory.ShowForDataObjectReferenceListItemAsync(_windowManager, _coreDataObjectFactory, OwnerForm, this, itemViewModel, objectType, userObject.GGUIDOfAddressRecord, parameter);
                    }
                }
            }
        }
    }
}

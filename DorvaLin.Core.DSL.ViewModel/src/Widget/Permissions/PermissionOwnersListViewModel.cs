/*
 * Shows the permission owners of the context's data object as a sorted list of item view models
 * and schedules permission conflict checks for them. ApplyContext moves the event subscriptions
 * from the previous data object and permission collection to the new ones, then starts building
 * the items without awaiting them. A later change to the permission collection rebuilds the whole
 * list, and a change to the data object schedules a conflict check. Each rebuild resolves the
 * distinct owners into address data objects and item view models, prepares each item, then swaps
 * the list in on the main thread, which also sets Visibility. Conflict checks run only through the
 * delayed executor, and OnUnload removes the subscriptions and cancels any pending check.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Lists;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Invitation;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

#endregion

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class PermissionOwnersListViewModel : WidgetViewModel, IInternalPermissionListViewModel
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        /// <summary>
        /// Address records of the user owners, replaced on every rebuild; the lazy navigation
        /// contexts read this field only when first used, so they see whichever list is current at
        /// that time.
        /// </summary>
        internal IList<ICoreDataObject> PermissionUserAddressDataObjects;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly IPermissionItemFactory _permissionItemFactory;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IPermissionConflictChecker _permissionConflictChecker;

        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        /// <summary>
        /// This collection and _coreDataObject are the objects currently subscribed to;
        /// ApplyContext and OnUnload unsubscribe from them before they are replaced or dropped.
        /// </summary>
        private IPermissionCollection _permissions;
        private ICoreDataObject _coreDataObject;
        /// <summary>
        /// Wraps CheckConflictsAsync; every conflict check is triggered through this executor
        /// rather than by calling the checker directly.
        /// </summary>
        private IDelayedExecutor _delayedExecutor;

        public IReadOnlyList<IInternalPermissionItemViewModel> Items
        {
            get
            {
                return _items;
            }
        }

        public ICommand ItemSelectedCommand
        {
            get
            {
                // Each read of this property returns a new command instance.
                return new SimpleCommand<PermissionsItemViewModel>(ItemSelected);
            }
        }

        public bool ConflictCheckingAllowed
        {
            get;
            set;
        } = true;

        /// <summary>
        /// SetItems replaces this collection instead of changing it, so bindings learn of new items
        /// only through the Items property change notification.
        /// </summary>
        private ObservableCollection<PermissionsItemViewModel> _items = new ObservableCollection<PermissionsItemViewModel>();

        public PermissionOwnersListViewModel(IMainThreadDispatcher mainThreadDispatcher, IPermissionOwnerRepository permissionOwnerRepository, IPermissionItemFactory permissionItemFactory, ICrossDispatcher crossDispatcher, IPermissionConflictChecker permissionConflictChecker, IDelayedExecutorFactory delayedExecutorFactory, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _permissionOwnerRepository = permissionOwnerRepository;
            _permissionItemFactory = permissionItemFactory;
            _crossDispatcher = crossDispatcher;
            _permissionConflictChecker = permissionConflictChecker;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _windowManager = windowManager;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            // The executor is created with CheckConflictsAsync and the value 300.
            _delayedExecutor = delayedExecutorFactory.CreateDelayedExecutor(CheckConflictsAsync, 300);

            // The widget stays hidden until SetItems receives at least one item.
            Visibility = false;
        }

        private bool GetVisibleState()
        {
            // The null-conditional makes a null list count as empty, so the result is false.
            return Items?.Count > 0;
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Unsubscribing first keeps a reused view model from reacting to events of the
            // previous object.
            if (_permissions != null)
            {
                _permissions.CollectionChanged -= OnPermissionsChanged;
            }

            if (_coreDataObject != null)
            {
                _coreDataObject.Changed -= CoreDataObjectOnChanged;
            }

            // Without a primary data-object item, _coreDataObject keeps its previous value, so an
            // earlier object is subscribed again and rebuilt; if none was ever set, the method
            // returns with no subscriptions.
            if (context.TryGetPrimary<IContextItemWithDataObject>(out var itemWithDataObject))
            {
                _coreDataObject = itemWithDataObject.DataObject;
            }

            if (_coreDataObject == null)
            {
                return;
            }

            _permissions = _coreDataObject.Permissions.Direct.AsPermissionCollection;

            if (_permissions != null)
            {
                _permissions.CollectionChanged += OnPermissionsChanged;
            }

            // The build is not awaited, so ApplyContext returns before any items exist.
            _crossDispatcher.ExecuteAndForget(() => InitializeItemsAsync(_permissions));

            _coreDataObject.Changed += CoreDataObjectOnChanged;
        }

        private void CoreDataObjectOnChanged(object sender, CoreDataObjectEventArgs eventargs)
        {
            CheckConflictsDelayed();
        }

        private void ItemSelected(PermissionsItemViewModel permissionsItemViewModel)
        {
            permissionsItemViewModel?.OnTap();
        }

        private void OnPermissionsChanged(object sender, EventArgs e)
        {
            // Any change rebuilds the entire list from the current collection, without awaiting.
            InitializeItemsAsync(_permissions).Forget();
        }

        private async Task InitializeItemsAsync(IPermissionCollection permissions)
        {
            // Permissions with the same owner collapse into one, so for example two permissions
            // held by one user produce a single item.
            List<Permission> distinctPermissions = permissions.Distinct(new SamePermissionOwnerEqualityComparer()).ToList();

            PermissionUserAddressDataObjects = await _permissionItemFactory.GetPermissionOwnersAsAddressDataObjects(distinctPermissions);

            var permissionItemViewModels = (await _permissionItemFactory.GetPermissionOwnersAsItemViewModels(_coreDataObject.ObjectTypeName, distinctPermissions, true, PermissionRight.None)).ToList();

            PermissionInvitationUtils.ApplyInternalAndExternalInvitationStatuses(_coreDataObject, permissionItemViewModels);

            // && binds tighter than ||: in Edit mode items are always openable; otherwise both
            // this view model and the checker must allow conflict checking for the object.
            bool permissionItemIsOpenable = ConflictCheckingAllowed && _permissionConflictChecker.ConflictCheckingAllowed(_coreDataObject) || Mode == FormState.Edit;

            permissionItemViewModels.Sort(PermissionItemViewModelComparer.Default);

            foreach (var permissionItem in permissionItemViewModels)
            {
                permissionItem.Mode = Mode;
                // The item holds only a weak reference, so it does not by itself keep the data
                // object reachable.
                permissionItem.AssociatedCoreDataObject = new WeakReference<ICoreDataObject>(_coreDataObject);
                permissionItem.IsOpenable = permissionItemIsOpenable;

                IPermissionObject permissionObject = permissionItem.Object;

                if (permissionObject is IUserObject userObject)
                {
                    // Matched on the address record's GGUID; a user whose address is not among the
                    // loaded records gets no navigation context.
                    ICoreDataObject addressCoreDataObject = PermissionUserAddressDataObjects.FirstOrDefault((ICoreDataObject permission) => permission.GGUID.Equals(userObject.GGUIDOfAddressRecord));

                    if (addressCoreDataObject != null)
                    {
                        // The context item is built only when navigation first reads the Lazy
                        // value.
                        permissionItem.ContextToNavigateLazy = new Lazy<IContextItem>(() => new DataObjectWithCustomMassDataContextItem(PermissionUserAddressDataObjects, addressCoreDataObject, DorvaLin.Core.Framework.Data.Summaries.SummaryConfiguration.CreateHardcoded((FieldName)"CAPTION", (FieldName)"DESCRIPTION", (FieldName)"ICON")));
                    }
                }
            }

            // The swap runs on the main thread because it raises a property change and sets
            // Visibility.
            _mainThreadDispatcher.Invoke(() => SetItems(new ObservableCollection<PermissionsItemViewModel>(permissionItemViewModels)));

            // A check is scheduled after every rebuild so that conflicts are computed for the new
            // items.
            CheckConflictsDelayed();
        }

        internal void SetItems(ObservableCollection<PermissionsItemViewModel> newItems)
        {
            _items = newItems;
            OnPropertyChanged(nameof(Items));

            Visibility = GetVisibleState();
        }

        private void CheckConflictsDelayed()
        {
            _delayedExecutor.ExecuteDelayed();
        }

        private async Task CheckConflictsAsync(CancellationToken cancellationToken)
        {
            if (!ConflictCheckingAllowed || IsUnloaded)
            {
                return;
            }

            // ToList passes a copy, so a later SetItems does not alter the list being checked.
            await _permissionConflictChecker.UpdateConflictsAsync(_coreDataObject, Items.ToList(), OwnerForm.ProgressTracker, cancellationToken);
        }

        public override void OnShownAgain()
        {
            base.OnShownAgain();

            // Returning to the widget rechecks conflicts only in Read mode.
            if (Mode == FormState.Read)
            {
                CheckConflictsDelayed();
            }
        }

        public IAsyncCommand OpenRadialMenuCommand
        {
            get
            {
                return new AsyncCommand<OpenRadialMenuForItemParameter>(OpenRadialMenuAsync);
            }
        }

        private async Task OpenRadialMenuAsync(OpenRadialMenuForItemParameter parameter)
        {
            if (parameter != null && parameter.TryGetItem(out PermissionsItemViewModel permissionItemViewModel))
            {
                // The radial menu opens only for user owners that have an address and only when
                // the Address object type definition is found; in every other case nothing
                // happens.
                if (permissionItemViewModel.Object is IUserObject userObject && userObject.HasAddress && _objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out ObjectType addressObjectType))
                {
                    await RadialMenuExtensions.ShowForDataObjectReferenceListItemAsync(_radialMenuViewModelFactory, _windowManager, _coreDataObjectFactory, OwnerForm, this, permissionItemViewModel, addressObjectType, userObject.GGUIDOfAddressRecord, parameter);
                }
            }
        }

        public override void OnUnload()
        {
            base.OnUnload();

            if (_permissions != null)
            {
                _permissions.CollectionChanged -= OnPermissionsChanged;
            }

            if (_coreDataObject != null)
            {
                _coreDataObject.Changed -= CoreDataObjectOnChanged;
            }

            // Cancels any conflict check that is still pending so that it does not run after
            // unload.
            _delayedExecutor?.Cancel();
        }
    }
}

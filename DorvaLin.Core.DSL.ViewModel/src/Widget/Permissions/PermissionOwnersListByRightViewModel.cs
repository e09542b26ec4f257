/*
 * Lists the permission owners that hold one specific access right and lets the user pick or remove
 * them. Items are built from a permission collection with one entry per owner. A permission
 * belongs to this section only if it comes from an owner, has this section's right and carries no
 * invited role. The section shows when base visibility allows it and it either has items or is
 * forced visible. Read-only also hides the add and change-permissions buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VelreRa.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Map;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Lists;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Widget.List;
using DorvaLin.Core.Framework.Widget.View;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    [UseAssociatedViewForAllSubclassesOf(typeof(IInternalPermissionEditSectionViewModel))]
    public class PermissionOwnersListByRightViewModel : PermissionsSelectingViewModel, IInternalPermissionEditSectionViewModel
    {
        /// <summary>
        /// The translation key is built from the right's enum name, so each right this section is
        /// used for needs its own matching caption entry.
        /// </summary>
        public override TranslationProperty Caption => $"$PermissionOwnersWidgetBy{AccessRight.PermissionRight.ToString()}Caption";

        /// <summary>
        /// Every dependency is passed straight to the base, but in a different order from this
        /// parameter list, so match them by name when editing either list.
        /// </summary>
        public PermissionOwnersListByRightViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            IPermissionOwnerRepository permissionOwnerRepository,
            ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IWindowManager windowManager,
            ISession session,
            IPermissionValidator permissionValidator,
            IFeatureSet featureSet,
            IPermissionDecision permissionDecision,
            IPermissionItemFactory permissionItemFactory,
            IPermissionConflictChecker permissionConflictChecker,
            IDelayedExecutorFactory delayedExecutorFactory,
            IRadialMenuViewModelFactory radialMenuViewModelFactory,
            ICustomPopupFactory customPopupFactory,
            AccessRight accessRight,
            Func<PermissionSelectorViewModelBase> selectorFactory) : base(
                permissionOwnerRepository,
                coreDataObjectFactory,
                objectTypeDefinitionRepository,
                windowManager,
                session,
                permissionValidator,
                featureSet,
                mainThreadDispatcher,
                permissionDecision,
                permissionItemFactory,
                permissionConflictChecker,
                delayedExecutorFactory,
                radialMenuViewModelFactory,
                customPopupFactory,
                selectorFactory,
                accessRight)
        {         
        }

        /// <summary>
        /// The selector dialog opened from this section reuses the section caption.
        /// </summary>
        protected override string PermissionSelectorDialogCaption => Caption;

        private bool _visibilityIfEmpty;

        public override bool Visibility
        {
            // With base visibility on, no items and VisibilityIfEmpty false, the section is
            // hidden. With the same state but VisibilityIfEmpty true, it shows an empty list.
            get => base.Visibility && (HasItems || VisibilityIfEmpty);
            set => base.Visibility = value;
        }

        public bool VisibilityIfEmpty
        {
            get => _visibilityIfEmpty;
            private set
            {
                _visibilityIfEmpty = value;
                // Visibility reads this flag, so every change raises a visibility change event.
                NotifyVisibilityChanged();
            }
        }

        private bool _addIsVisible = true;

        public bool AddIsVisible
        {
            // Read-only overrides the stored flag, so add stays hidden while Readonly is true even
            // if _addIsVisible is true.
            get => _addIsVisible && !Readonly;
            set
            {
                _addIsVisible = value;
                OnPropertyChanged(nameof(AddIsVisible));
                // ChangePermissionsButtonVisible just returns AddIsVisible, so both must be
                // notified together.
                OnPropertyChanged(nameof(ChangePermissionsButtonVisible));
            }
        }

        public override bool Readonly
        {
            get => base.Readonly;
            set
            {
                base.Readonly = value;
                OnPropertyChanged(nameof(Readonly));
                // AddIsVisible and ChangePermissionsButtonVisible both depend on Readonly, so
                // bindings to them are refreshed here as well.
                OnPropertyChanged(nameof(AddIsVisible));
                OnPropertyChanged(nameof(ChangePermissionsButtonVisible));
            }
        }

        public override bool ChangePermissionsButtonVisible => AddIsVisible;

        /// <summary>
        /// Sets forced visibility, read-only and disabled in one call. Each setter it goes through
        /// raises its own change notifications.
        /// </summary>
        public void SetState(bool forceVisible, bool readOnly, bool disabled)
        {
            VisibilityIfEmpty = forceVisible;
            Readonly = readOnly;
            Disabled = disabled;
        }

        protected override async void InitializeItemsFrom(IPermissionCollection permissions)
        {
            // Duplicates are removed by owner, so an owner with several permissions in the
            // collection yields one item.
            List<Permission> permissionList = permissions.Distinct(new SamePermissionOwnerEqualityComparer()).ToList();
            IEnumerable<PermissionsItemViewModel> permissionItemViewModels = await PermissionItemFactory.GetPermissionOwnersAsItemViewModels(_objectTypeName, permissionList, false, AccessRight.PermissionRight);
            // The items are replaced only after the factory's await completes.
            SetPermissionItemViewModels(permissionItemViewModels);
        }
        
        protected override bool ShouldForbidRemovingOf(PermissionsItemViewModelBase permissionsItemViewModel)
        {
            // Removal is blocked if the base blocks it, or if the validator asks to disable the
            // current user and this item is the session owner.
            return base.ShouldForbidRemovingOf(permissionsItemViewModel) || (PermissionValidator.ShouldDisableCurrentUser && IsCurrentUser(permissionsItemViewModel));
        }

        private bool IsCurrentUser(PermissionsItemViewModelBase permissionsItemViewModel)
        {
            // Compares the session owner's Guid with the GGUID of the item's object.
            return Session.Owner.Guid.Equals(permissionsItemViewModel.Object.GGUID);
        }

        protected override void OnCollectDisabledGuids(List<GUID> disabledGuids)
        {
            // The base collects its GUIDs first, then the validator is handed this view model
            // before it appends its own to the same list.
            base.OnCollectDisabledGuids(disabledGuids);

            PermissionValidator.TakeViewModel(this);
            PermissionValidator.AppendDisabledGuids(disabledGuids);
        }

        public override bool IsHandledByMe(Permission p)
        {
            // All three checks must pass. An owner permission with a matching right is still
            // excluded when it carries an invited role for this object type.
            return PermissionDecision.IsPermissionOwner(p) && (PermissionRight)p.AccessRight == AccessRight.PermissionRight && !PermissionDecision.HasInvitedRole(_objectTypeName, p);
        }

        public override Permission CreatePermissionFor(PermissionsItemViewModelBase permissionSelectorItemViewModel)
        { 
            // The new permission holds only the selected item's GGUID and this section's right,
            // cast to Permission.Right.
            return new Permission
            {
                RightOwnerGguid = permissionSelectorItemViewModel.Object.GGUID,
                AccessRight = (Permission.Right)AccessRight.PermissionRight
            };
        }

        protected void NotifyVisibilityChanged()
        {
            // The event gives no sender, and its old value is simply the opposite of the current
            // Visibility.
            base.OnVisibilityChanged(null, new ConditionValueChangedArgs(!Visibility, Visibility));
        }
    }
}

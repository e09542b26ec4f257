/*
 * Defines the permission-edit section for invited owners. It is available only when the direct
 * permission handler allows invitations, and it claims entries by their Invited flag. Owners
 * picked in the selector are added through Invite. Shared section behaviour lives in
 * InternalPermissionEditSectionViewModelBase, which this class configures through protected
 * overrides. The selector parameters are built from the handler's current direct entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Permission.Direct;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.Widget.View;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Lists
{
    [UseAssociatedViewForAllSubclassesOf(typeof(IInternalPermissionEditSectionViewModel))]
    public class InternalPermissionEditSectionInvitedViewModel : InternalPermissionEditSectionViewModelBase
    {
        public override TranslationProperty Caption => (TranslationProperty)Strings.PermissionInvitationStatusInvitedListTitle;

        public InternalPermissionEditSectionInvitedViewModel(
            IInternalPermissionItemViewModelFactory internalPermissionItemViewModelFactory,
            Func<PermissionSelectorViewModelBase> selectorFactory,
            IPermissionConflictChecker permissionConflictChecker,
            IDelayedExecutorFactory delayedExecutorFactory,
            ICustomPopupFactory customPopupFactory,
            ICoreDataObject coreDataObject)
            : base(
            internalPermissionItemViewModelFactory,
            selectorFactory,
            permissionConflictChecker,
            delayedExecutorFactory,
            customPopupFactory,
            coreDataObject)
        {
        }

        /// <summary>
        /// When the handler reports that it cannot invite, the section is reported as unavailable.
        /// </summary>
        protected override bool IsSectionAvailable(ICoreDirectPermissionHandler directPermissions)
        {
            return directPermissions.CanInvite;
        }

        /// <summary>
        /// Membership depends only on the Invited flag, whatever the entry's level.
        /// </summary>
        protected override bool IsResponsibleForEntry(ICoreDirectPermissionEntry entry)
        {
            return entry.Invited;
        }

        /// <summary>
        /// All four selector parameters are set here from the handler's current entries, so their
        /// values reflect the entries at the time of the call.
        /// </summary>
        protected override void InitializePermissionSelectorParameters(ICoreDirectPermissionHandler directPermissions, PermissionSelectorParameters parameters)
        {
            // The owners who should stay unselected are the ones who are not invited and don't sit in this table
            List<GUID> ownerGuidsToLeaveOneUnselected = directPermissions.Entries
                .Where(entry => entry.Level.Type == CoreDirectPermissionLevelType.Read && !entry.Invited)
                .Select(entry => entry.Owner.Gguid)
                .ToList();

            // Only non-invited entries at Read level are listed. For entries A (Read, not
            // invited), B (Read, invited) and C (another level type, not invited), only A's owner
            // guid ends up in the list.
            parameters.OwnerGuidsToLeaveOneUnselected = ownerGuidsToLeaveOneUnselected;

            // With this false, the selector may finish with no owner selected, which leaves the
            // invited list empty.
            parameters.NeedAtLeastOneSelected = false;

            // No one is allowed to be disabled when inviting anyone
            parameters.DisabledOwnerGuids = Array.Empty<GUID>();

            // The requested right is always full access, independent of any owner's current level.
            parameters.Right = AccessRight.FullAccess.PermissionRight;
        }

        /// <summary>
        /// Selected owners are added by invitation rather than by granting a permission level.
        /// </summary>
        protected override void AddOwner(ICoreDirectPermissionHandler directPermissions, ICorePermissionOwner owner)
        {
            directPermissions.Invite(owner);
        }
    }
}

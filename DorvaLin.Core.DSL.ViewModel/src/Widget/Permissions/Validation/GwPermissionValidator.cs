using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation
{
    /// <summary>
    /// Decides which permissions count toward the rule that at least one must remain.
    /// </summary>
    public sealed class GwPermissionValidator : PermissionValidatorBase
    {
        private readonly IPermissionDecision _permissionDecision;

        public GwPermissionValidator(IPermissionDecision permissionDecision)
        {
            _permissionDecision = permissionDecision;
        }

        /// <summary>
        /// Only a full access right (the responsible one) counts, and not when it carries an invited role or belongs
        /// to a resource owner on a record that is not advanced-editable.
        /// </summary>
        public override bool IsPartOfAtLeastOneOf(ICoreDataObject coreDataObject, Permission permission)
        {
            return permission.AccessRight == Permission.Right.Full
                   && !_permissionDecision.HasInvitedRole((coreDataObject as ICoreXrmObject)?.ObjectTypeName,
                       permission)
                   && !IsResourceOfNonForeignEditableRecord(coreDataObject, permission);
        }

        /// <summary>
        /// False for a null object, a missing owner id, or an owner that is not among the available
        /// owners.
        /// </summary>
        private bool IsResourceOfNonForeignEditableRecord(ICoreDataObject coreDataObject, Permission permission)
        {
            return coreDataObject != null &&
                   !coreDataObject.Permissions.ForeignAccess.Level.Type.IsAdvancedOrMoreEditable() &&
                   permission.RightOwnerGguid != null &&
                   coreDataObject.Permissions.Direct.AvailablePermissionOwners
                       .TryGetByGuid(permission.RightOwnerGguid, out var permissionOwner) &&
                   permissionOwner.Type == CorePermissionOwnerType.Resource;
        }

        /// <summary>
        /// Asks whether a full access permission with an empty role is handled by the current
        /// target.
        /// </summary>
        public override bool NeedAtLeastOneSelected => PermissionSelectingViewModelValidatorTarget
            .IsHandledByMe(
                new Permission
                {
                    AccessRight = Permission.Right.Full,
                    Role = PermissionRole.Empty.ToTag()
                });
    }
}

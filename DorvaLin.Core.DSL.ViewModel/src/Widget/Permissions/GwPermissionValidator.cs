/*
 * Validation rules for Gw: only permissions with the Private access right count toward the
 * at-least-one set, and a selection is required only when the target's access right is Private.
 */
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public sealed class GwPermissionValidator : PermissionValidatorBase
    {
        public override bool IsPartOfAtLeastOneOf(Permission permission) {
            return permission.AccessRight == AccessRight.Private;
        }

        public override bool NeedAtLeastOneSelected => PermissionSelectingViewModelValidatorTarget.AccessRight.PermissionRight == AccessRight.Private;
    }
}

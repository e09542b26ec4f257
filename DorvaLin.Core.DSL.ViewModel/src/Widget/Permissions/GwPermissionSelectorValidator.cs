/*
 * Selection rules for the Gw selector. When a participant selection changes, a lone selected item
 * is disabled if at least one selection is required, and under the Private right the last
 * remaining required permission is disabled. Owner selection changes are refused with
 * NotSupportedException.
 */
using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class GwPermissionSelectorValidator : PermissionSelectorValidatorBase
    {
        public override void OnParticipantSelectionChanged() {
            if (PermissionSelectingViewModel.NeedAtLeastOneSelected) {
                DisableItemIfSelectedAlone();
            }

            if (PermissionSelectingViewModel.Right == Permission.Right.Private) {
                DisablePermissionToHaveAtLeastOneOfIfAlone();
            }
        }

        public override void OnPermissionOwnerSelectionChanged() {
            throw new NotSupportedException("Permission owners are not supported on Gw");
        }
    }
}

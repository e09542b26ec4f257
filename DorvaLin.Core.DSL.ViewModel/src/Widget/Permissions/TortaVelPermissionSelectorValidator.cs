/*
 * Selector rules applied unconditionally: a participant change disables a lone selected item, and
 * an owner change disables the last remaining required permission.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class TortaVelPermissionSelectorValidator : PermissionSelectorValidatorBase
    {
        public override void OnParticipantSelectionChanged() {
            DisableItemIfSelectedAlone();
        }

        public override void OnPermissionOwnerSelectionChanged() {
            DisablePermissionToHaveAtLeastOneOfIfAlone();
        }
    }
}

/*
 * Selector rules: a lone selected participant is locked, and owner changes use the base "leave one
 * unselected" rule.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation
{
    public class TortaVelPermissionSelectorValidator : PermissionSelectorValidatorBase
    {
        #region IPermissionSelectorValidator

        public override void OnParticipantSelectionChanged()
        {
            var selectedItemViewModel = PermissionSelectingViewModel.SelectedItems;
            // With exactly one selection, that item is disabled so it cannot be cleared. With none
            // or several, the selected items are enabled again.
            if (selectedItemViewModel.Count == 1)
            {
                PermissionSelectingViewModel.Disable(selectedItemViewModel);
                return;
            }
            PermissionSelectingViewModel.Enable(selectedItemViewModel);
        }

        public override void OnPermissionOwnerSelectionChanged()
        {
            DisablePermissionToHaveAtLeastOneOfIfAlone();
        }

        #endregion
    }
}

/*
 * Shared base for selector validators: it keeps the selector view model handed over through
 * TakeViewModel and implements the "leave one unselected" rule. TakeViewModel has to run before
 * any rule method, because those read the stored view model.
 */
using System.Linq;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation
{
    public abstract class PermissionSelectorValidatorBase : IPermissionSelectorValidator
    {
        #region Protected Members

        protected Selector.IPermissionSelectorViewModel PermissionSelectingViewModel;

        #endregion

        #region IPermissionSelectorValidator

        public abstract void OnParticipantSelectionChanged();

        public abstract void OnPermissionOwnerSelectionChanged();

        public void TakeViewModel<T>(T permissionSelectingViewModel) where T : Selector.IPermissionSelectorViewModel
        {
            PermissionSelectingViewModel = permissionSelectingViewModel;
        }

        #endregion

        public void DisablePermissionToHaveAtLeastOneOfIfAlone()
        {
            // The owners that must keep one unselected, minus the ones already selected. This
            // query and the next are evaluated lazily, each time something enumerates them.
            var remainingParticipantGguids = PermissionSelectingViewModel.OwnerGuidsToLeaveOneUnselected.Except(PermissionSelectingViewModel.SelectedItems.Select(vm => vm.Object.GGUID));

            var toDisable = PermissionSelectingViewModel.FullList.Where(vm => remainingParticipantGguids.Contains(vm.Object.GGUID));
            // Example: the set is {A, B, C} and A and B are selected. That leaves {C}, so C is
            // disabled. If only A is selected, B and C are enabled.
            if (remainingParticipantGguids.Count() == 1)
            {
                PermissionSelectingViewModel.Disable(toDisable);
                return;
            }
            PermissionSelectingViewModel.Enable(toDisable);
        }
    }
}

/*
 * Base for selector validators. It holds the selector view model passed to TakeViewModel and
 * provides two rules that disable items whose removal would leave a required set empty.
 * TakeViewModel must be called before either rule, because both read PermissionSelectingViewModel.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public abstract class PermissionSelectorValidatorBase : IPermissionSelectorValidator
    {
        protected IPermissionSelectorViewModel PermissionSelectingViewModel;

        public abstract void OnParticipantSelectionChanged();
        public abstract void OnPermissionOwnerSelectionChanged();

        public void TakeViewModel<T>(T permissionSelectingViewModel) where T : IPermissionSelectorViewModel {
            PermissionSelectingViewModel = permissionSelectingViewModel;
        }

        public void DisablePermissionToHaveAtLeastOneOfIfAlone() {
            // These are the required GUIDs minus the selected ones, evaluated lazily on each
            // enumeration. For example, with A and B required and A selected, B remains; the count
            // is 1, so B is disabled.
            IEnumerable<GUID> remainingParticipantGguids = PermissionSelectingViewModel.PermissionsToHaveAtLeastOneOf.Except(PermissionSelectingViewModel.SelectedItems.Select(vm => vm.Object.GGUID));
            IEnumerable<PermissionSelectorItemViewModel> remainingItems = PermissionSelectingViewModel.FullList.Where(vm => remainingParticipantGguids.Contains(vm.Object.GGUID));

            // A count of exactly 1 disables the remaining item. A count of 0 or of 2 and more
            // enables the remaining items, and with 0 that set is empty.
            if (remainingParticipantGguids.Count() == 1) {
                PermissionSelectingViewModel.Disable(remainingItems);
            }
            else {
                PermissionSelectingViewModel.Enable(remainingItems);
            }
        }

        protected void DisableItemIfSelectedAlone() {
            List<PermissionSelectorItemViewModel> selectedItems = PermissionSelectingViewModel.SelectedItems;

            // A single selected item is disabled so it cannot be deselected. With none or several
            // selected, the selected items are enabled again.
            if (selectedItems.Count == 1) {
                PermissionSelectingViewModel.Disable(selectedItems);
            }
            else {
                PermissionSelectingViewModel.Enable(selectedItems);
            }
        }
    }
}

/*
 * Keeps a participant selection valid after each change. When at least one selection is required,
 * it re-enables the selected items and then locks some so the record stays editable. It then
 * always calls DisablePermissionToHaveAtLeastOneOfIfAlone. Selecting permission owners is not
 * supported and throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation
{
    public class GwPermissionSelectorValidator : PermissionSelectorValidatorBase
    {
        public override void OnParticipantSelectionChanged()
        {
            if (PermissionSelectingViewModel.NeedAtLeastOneSelected)
            {
                var selectedItems = PermissionSelectingViewModel.SelectedItems;

                // Enabling first undoes locks from an earlier change before the rules below
                // reapply them.
                PermissionSelectingViewModel.Enable(selectedItems);
                DisableItemsToEnsureEditableRecord(selectedItems);
            }

            DisablePermissionToHaveAtLeastOneOfIfAlone();
        }

        public override void OnPermissionOwnerSelectionChanged()
        {
            throw new NotSupportedException("Permission owners are not supported on Gw");
        }

        private void DisableItemsToEnsureEditableRecord(IReadOnlyCollection<PermissionSelectorItemViewModel> selectedItems)
        {
            // A single selected item is locked so it cannot be removed. With several selected, a
            // lone non-User item is locked unless foreign edit is advanced or more editable.
            if (selectedItems.Count == 1)
            {
                PermissionSelectingViewModel.Disable(selectedItems);
            }
            else if (!PermissionSelectingViewModel.ForeignEditPermission.IsAdvancedOrMoreEditable())
            {
                if (selectedItems.Where(item => item.Object.UserType != UserType.User)
                    .TryGetSingle(out var externalItem))
                    PermissionSelectingViewModel.Disable(externalItem.Yield());
            }
        }
    }
}

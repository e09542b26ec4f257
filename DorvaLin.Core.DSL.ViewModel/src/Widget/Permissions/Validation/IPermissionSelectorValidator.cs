/*
 * Validator bound to a permission selector view model through TakeViewModel, then told when
 * participant or permission-owner selection changes, plus one call for the at-least-one-of rule.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation
{
    public interface IPermissionSelectorValidator
    {
        void TakeViewModel<T>(T permissionSelectingViewModel) where T : IPermissionSelectorViewModel;
        void OnParticipantSelectionChanged();
        void OnPermissionOwnerSelectionChanged();
        void DisablePermissionToHaveAtLeastOneOfIfAlone();
    }
}

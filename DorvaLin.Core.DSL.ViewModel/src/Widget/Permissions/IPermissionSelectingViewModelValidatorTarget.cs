/*
 * Declares what IPermissionValidator.TakeViewModel accepts: a settable item collection, an access
 * right, and IsHandledByMe, which tests a single Permission.
 */
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using System.Collections.ObjectModel;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public interface IPermissionSelectingViewModelValidatorTarget
    {
        ObservableCollection<PermissionsItemViewModel> Items { get; set; }
        AccessRight AccessRight { get; }
        bool IsHandledByMe(Permission permission);
    }
}

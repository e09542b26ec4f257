using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector
{
    /// <summary>
    /// Interface that defines a Permissions Factory to create PermissionsItemViewModels
    /// </summary>
    public interface IPermissionSelectorItemFactory<TItemViewModel> where TItemViewModel : PermissionSelectorItemViewModel
    {
        /// <summary>
        /// Creates an PermissionsItemViewModel from a given PermissionsObject (Corresponds to a single Row in the PermissionSelector)
        /// </summary>
        /// <param name="permissionObject">Permissions Object from dataaccess</param>
        /// <param name="areDomainNamesEnabled">Special case to show the select value via the DomainName instead of the Description or Id</param>
        TItemViewModel Build(IPermissionObject permissionObject, bool areDomainNamesEnabled = false);
    }
}

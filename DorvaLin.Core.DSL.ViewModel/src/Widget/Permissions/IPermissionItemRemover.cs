/*
 * Declares a component that accepts requests to remove a permission item.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public interface IPermissionItemRemover
    {
        void RequestRemovalOf(PermissionsItemViewModel permissionsItemViewModel);
    }
}

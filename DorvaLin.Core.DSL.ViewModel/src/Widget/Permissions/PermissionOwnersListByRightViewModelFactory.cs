/*
 * Builds each list view model through the IOC container; Create is virtual, so a subclass can
 * return a different instance.
 */
using DorvaLin.Core.Base;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class PermissionOwnersListByRightViewModelFactory
    {
        public virtual PermissionOwnersListByRightViewModel Create() {
            return IOC.Construct<PermissionOwnersListByRightViewModel>();
        }
    }
}

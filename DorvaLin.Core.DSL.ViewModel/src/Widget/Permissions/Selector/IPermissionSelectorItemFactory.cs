/*
 * Generic factory that turns a permission object into a selector item view model of type
 * TItemViewModel, which must derive from PermissionSelectorItemViewModel.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    public interface IPermissionSelectorItemFactory<TItemViewModel> where TItemViewModel : PermissionSelectorItemViewModel
    {
        /// <summary>
        /// The domain prefix on the display name is off unless the caller passes true.
        /// </summary>
        TItemViewModel Build(IPermissionObject permissionObject, bool prefixDisplayNameWithDomain = false);
    }
}

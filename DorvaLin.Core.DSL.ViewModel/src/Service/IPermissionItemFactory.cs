/*
 * Turns permissions into either permission item view models or address data objects, split into
 * permission owners and participants.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface IPermissionItemFactory
    {
        PermissionsItemViewModel GetPermissionOwnerAsItemViewModel(IPermissionObject permissionObject);
        /// <summary>
        /// Right defaults to Permission.Right.Undefinded, spelled as it is in the enum. The
        /// address-object variant below takes the same default.
        /// </summary>
        Task<IEnumerable<PermissionsItemViewModel>> GetPermissionOwnersAsItemViewModels(IList<Permission> permissions, Permission.Right right = Permission.Right.Undefinded);
        Task<IEnumerable<PermissionsItemViewModel>> GetParticipantsAsItemViewModels(IList<Permission> permissions);

        Task<IList<ICoreDataObject>> GetPermissionOwnersAsAddressDataObjects(IList<Permission> permissions, Permission.Right right = Permission.Right.Undefinded);

        Task<IList<ICoreDataObject>> GetParticipantsAsAddressDataObjects(IList<Permission> permissions);
    }
}

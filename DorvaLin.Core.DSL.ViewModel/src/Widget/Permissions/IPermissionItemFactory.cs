/*
 * Declares a factory that turns permissions into either item view models or address data objects,
 * split between permission owners and participants; the owner item lookup takes an object type, an
 * invited flag and a right filter. Only the single-object owner lookup is synchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public interface IPermissionItemFactory
    {
        PermissionsItemViewModel GetPermissionOwnerAsItemViewModel(IPermissionObject permissionObject);

        /// <summary>
        /// Unspecified as right means no right was given; includeInvited decides whether invited
        /// entries are included.
        /// </summary>
        Task<IEnumerable<PermissionsItemViewModel>> GetPermissionOwnersAsItemViewModels(ObjectTypeName objectTypeName,
            IList<Permission> permissions, bool includeInvited,
            PermissionRight right = PermissionRight.Unspecified);

        Task<IEnumerable<PermissionsItemViewModel>> GetParticipantsAsItemViewModels(IList<Permission> permissions);

        Task<IList<ICoreDataObject>> GetPermissionOwnersAsAddressDataObjects(IList<Permission> permissions);

        Task<IList<ICoreDataObject>> GetParticipantsAsAddressDataObjects(IList<Permission> permissions);

    }
}

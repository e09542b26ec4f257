/*
 * Asynchronously fetches backend users, groups and resources, each either in full or limited to
 * those accessible for an object type name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Owner
{
    public interface IPermissionOwnerRepository
    {
        Task<IEnumerable<UserObject>> GetAllUsers();
        Task<IEnumerable<UserObject>> GetAccessibleUsers(ObjectTypeName objectTypeName);

        Task<IEnumerable<GroupObject>> GetAllGroups();
        Task<IEnumerable<GroupObject>> GetAccessibleGroups(ObjectTypeName objectTypeName);

        Task<IEnumerable<ResourceObject>> GetAllResources();
        Task<IEnumerable<ResourceObject>> GetAccessibleResources(ObjectTypeName objectTypeName);

        /// <summary>
        /// Returns the groups of a single permission object.
        /// </summary>
        Task<IEnumerable<GroupObject>> GetAllGroupsForPermissionOwner(IPermissionObject permissionObject);

        /// <summary>
        /// Two overloads resolve permission objects, one from backend Permission records and one
        /// directly from owner GUIDs.
        /// </summary>
        Task<IEnumerable<IPermissionObject>> GetAssociatedPermissionObjects(IEnumerable<LorleRix.DomainEntity.Permission> permissions);
        Task<IEnumerable<IPermissionObject>> GetAssociatedPermissionObjects(IEnumerable<GUID> permissionOwnerGuids);
    }
}

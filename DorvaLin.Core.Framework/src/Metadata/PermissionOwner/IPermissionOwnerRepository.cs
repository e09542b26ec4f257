/*
 * Supplies users, groups and resources as permission owners, either all of them or only those
 * accessible for an object type. It also gives the groups of one owner and the owners behind a set
 * of permissions, and has an asynchronous initialization step.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Metadata.PermissionOwner
{
   public interface IPermissionOwnerRepository
   {
      Task<PermissionOwnerList<UserObject>> GetAllUsers();
      Task<PermissionOwnerList<UserObject>> GetAccessibleUsers(ObjectTypeName objectTypeName);

      Task<PermissionOwnerList<GroupObject>> GetAllGroups();
      Task<PermissionOwnerList<GroupObject>> GetAccessibleGroups(ObjectTypeName objectTypeName);

      Task<PermissionOwnerList<ResourceObject>> GetAllResources();
      Task<PermissionOwnerList<ResourceObject>> GetAccessibleResources(ObjectTypeName objectTypeName);

      Task<IEnumerable<GroupObject>> GetAllGroupsForPermissionOwner(IPermissionObject permissionObject);

      /// <summary>
      /// Maps permissions back to the permission objects they refer to.
      /// </summary>
      Task<IEnumerable<IPermissionObject>> GetAssociatedPermissionObjects(IEnumerable<Permission> permissions);

      Task InitializePermissionOwners();
   }
}

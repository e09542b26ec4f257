/*
 * Describes backend permissions: the direct and foreign-edit levels, the default, user-field and
 * invited roles for each object type, and the owner id candidates for a user type.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Permission
{
	public interface IBackendPermissionHandler
	{
		IEnumerable<PermissionLevelDescriptor<PermissionRight>> DirectPermissionLevels { get; }
		IEnumerable<PermissionLevelDescriptor<ForeignEditPermission>> ForeignEditPermissionLevels { get; }

		PermissionRole GetDefaultRole(ObjectTypeName objectTypeName);
		PermissionRole GetRoleForUserField(ObjectTypeName objectTypeName, FieldName fieldName);
		PermissionRole GetInvitedRole(ObjectTypeName objectTypeName);

		IEnumerable<int> GetAllOfTypeOwnerIdCandidates(UserType userType);
	}
}

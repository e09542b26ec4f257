/*
 * Maps backend roles to core roles, exposes the empty role, and looks up the invited role or a
 * user field's role for an object type.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Role
{
    internal interface ICorePermissionRoleRepository
    {
        ICorePermissionRole Empty { get; }

        ICorePermissionRole GetRole(PermissionRole backendRole);

        bool TryGetInvitedRole(ObjectType objectType, out ICorePermissionRole invitedRole);
        /// <summary>
        /// Both lookups return a bool and hand the role back through an out parameter.
        /// </summary>
        bool TryGetUserFieldRole(ObjectType objectType, FieldName fieldName, out ICorePermissionRole role);
    }
}

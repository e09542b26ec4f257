/*
 * Turns backend permission roles into core role objects and caches one per role id in a
 * session-aware cache, so repeated requests for the same id return the same instance. Invited-role
 * and user-field-role lookups ask the backend handler for a role by object type name and then
 * follow the same cache path. An empty backend role, or one without an id, maps to the shared
 * Empty role, and the Try methods report that case as false.
 */
using VelreRa.Logging;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend.Services.Permission;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Role
{
    internal class CorePermissionRoleRepository : ICorePermissionRoleRepository
    {
        private readonly IBackendPermissionHandler _backendPermissionHandler;
        private readonly SessionAwareKeyValueCache<string, ICorePermissionRole> _roleCache;

        public CorePermissionRoleRepository(IBackendPermissionHandler backendPermissionHandler,
            ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _backendPermissionHandler = backendPermissionHandler;
            // Ids are compared ordinally and ignore case, so "Reader" and "READER" share one cache
            // entry and one role object.
            _roleCache = new SessionAwareKeyValueCache<string, ICorePermissionRole>(sessionAwareCacheManager, System.StringComparer.OrdinalIgnoreCase);
        }

        #region Implementation of ICorePermissionRoleRepository

        /// <inheritdoc />
        public ICorePermissionRole Empty { get; } = new CorePermissionRole(PermissionRole.Empty);

        /// <inheritdoc />
        public ICorePermissionRole GetRole(PermissionRole backendRole)
        {
            return GetOrCreateRole(backendRole);
        }

        /// <inheritdoc />
        public bool TryGetInvitedRole(ObjectType objectType, out ICorePermissionRole invitedRole)
        {
            PermissionRole backendRole = _backendPermissionHandler.GetInvitedRole(objectType.Name);
            return TryGetRole(backendRole, out invitedRole);
        }

        /// <inheritdoc />
        public bool TryGetUserFieldRole(ObjectType objectType, FieldName fieldName, out ICorePermissionRole role)
        {
            PermissionRole backendRole = _backendPermissionHandler.GetRoleForUserField(objectType.Name, fieldName);
            return TryGetRole(backendRole, out role);
        }        

        #endregion

        private bool TryGetRole(PermissionRole backendRole, out ICorePermissionRole role)
        {
            role = GetOrCreateRole(backendRole);
            // The out value is never null. When this returns false it holds the shared Empty role,
            // so callers must check the result instead of testing for null.
            return !role.IsEmpty;
        }

        private ICorePermissionRole GetOrCreateRole(PermissionRole backendRole)
        {
            // This check runs before any cache access, so roles that are empty or have no id never
            // create cache entries. They all resolve to the one Empty instance.
            if (backendRole.IsEmpty || string.IsNullOrEmpty(backendRole.Id))
            {
                return Empty;
            }

            ICorePermissionRole role;
            if (!_roleCache.TryGetValue(backendRole.Id, out role))
            {
                role = new CorePermissionRole(backendRole);
                _roleCache[backendRole.Id] = role;
            }

            return role;
        }
    }
}

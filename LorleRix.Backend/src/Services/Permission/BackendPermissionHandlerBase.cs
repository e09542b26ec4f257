/*
 * Holds the shared plumbing for backend permission handlers. Two static tables map each direct and
 * foreign-edit permission level to a text constant, and helpers check those constants against the
 * permissions enabled in the session's general settings. Derived classes supply the level lists
 * and the roles through the abstract members, and can use the two helpers to test each level
 * against the available set.
 */
using System.Collections.Generic;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Permission
{
    public abstract class BackendPermissionHandlerBase : IBackendPermissionHandler
    {
        /// <summary>
        /// Move maps to READ_CHANGE_TIMES rather than to a MOVE constant, so Move counts as
        /// available only when that string is in the available set.
        /// </summary>
        protected static readonly Dictionary<PermissionRight, string> DirectPermissionLevelConstants = new Dictionary<PermissionRight, string>
        {
            { PermissionRight.FullAccess, "FULL" },
            { PermissionRight.Delete, "DELETE" },
            { PermissionRight.Edit, "EDIT" },
            { PermissionRight.Move, "READ_CHANGE_TIMES" },
            { PermissionRight.Duplicate, "DUPLICATE" },
            { PermissionRight.Read, "READ" }
        };

        protected static readonly Dictionary<ForeignEditPermission, string> ForeignEditPermissionLevelConstants = new Dictionary<ForeignEditPermission, string>
        {
            { ForeignEditPermission.FullAccess, "FULL" },
            { ForeignEditPermission.Delete, "DELETE" },
            { ForeignEditPermission.Edit, "EDIT" },
            { ForeignEditPermission.Move, "READ_CHANGE_TIMES" },
            { ForeignEditPermission.Duplicate, "DUPLICATE" },
            { ForeignEditPermission.Read, "READ" },
            { ForeignEditPermission.Confidential, "CONFIDENTIAL" },
            { ForeignEditPermission.Private, "PRIVATE" }
        };

        private readonly IBackendSession _backendSession;

        public abstract IEnumerable<int> GetAllOfTypeOwnerIdCandidates(UserType userType);

        protected abstract IEnumerable<PermissionLevelDescriptor<PermissionRight>> GetDirectPermissionLevels();
        protected abstract IEnumerable<PermissionLevelDescriptor<ForeignEditPermission>> GetForeignEditPermissionLevels();

        public abstract PermissionRole GetDefaultRole(ObjectTypeName objectTypeName);
        public abstract PermissionRole GetRoleForUserField(ObjectTypeName objectTypeName, FieldName fieldName);
        public abstract PermissionRole GetInvitedRole(ObjectTypeName objectTypeName);

        protected BackendPermissionHandlerBase(IBackendSession backendSession)
        {
            _backendSession = backendSession;
        }

        protected ISet<string> GetAvailablePermissions()
        {
            // Null-conditional access gives null when GeneralSettings is missing, and that falls
            // through to the default set just as an empty list does.
            var availablePermissions = _backendSession.Metadata.GeneralSettings?.AvailablePermissions;
            if (availablePermissions != null && availablePermissions.Count > 0)
            {
                return new HashSet<string>(availablePermissions);
            }

            // Fallback used when nothing is configured. It lacks DELETE, DUPLICATE and
            // READ_CHANGE_TIMES, so under this set Delete, Duplicate and Move test as unavailable,
            // while FullAccess, Edit and Read test as available.
            return new HashSet<string>(new[] { "PRIVATE", "CONFIDENTIAL", "READ", "EDIT", "FULL" });
        }

        protected bool IsPermissionAvailable<TLevel>(ISet<string> availablePermissions, TLevel level, IDictionary<TLevel, string> levelConstants)
        {
            // A level missing from the table counts as unavailable. Sets built by
            // GetAvailablePermissions use the default string comparer, so matching is
            // case-sensitive.
            return levelConstants.TryGetValue(level, out var permissionLevelConstant) && availablePermissions.Contains(permissionLevelConstant);
        }

        /// <summary>
        /// Each access calls the abstract getter anew; nothing is cached at this level.
        /// </summary>
        public IEnumerable<PermissionLevelDescriptor<PermissionRight>> DirectPermissionLevels => GetDirectPermissionLevels();
        public IEnumerable<PermissionLevelDescriptor<ForeignEditPermission>> ForeignEditPermissionLevels => GetForeignEditPermissionLevels();
    }
}

/*
 * Concrete permission handler that yields every supported direct and foreign-edit level, each with
 * a flag set when that level's constant is not among the session's available permissions. It gives
 * a single owner-id candidate for the Owner user type, returns no default or user-field roles, and
 * returns an Invited role only for appointments.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Permission
{
    public class GwBackendPermissionHandler : BackendPermissionHandlerBase
    {
        /// <summary>
        /// The order here is the order in which levels are yielded to callers.
        /// </summary>
        private static readonly PermissionRight[] SupportedDirectPermissionLevels = {
            PermissionRight.FullAccess,
            PermissionRight.Delete,
            PermissionRight.Edit,
            PermissionRight.Move,
            PermissionRight.Duplicate,
            PermissionRight.Read
        };

        private static readonly ForeignEditPermission[] SupportedForeignEditPermissionLevels = {
            ForeignEditPermission.FullAccess,
            ForeignEditPermission.Delete,
            ForeignEditPermission.Edit,
            ForeignEditPermission.Move,
            ForeignEditPermission.Duplicate,
            ForeignEditPermission.Read,
            ForeignEditPermission.Confidential,
            ForeignEditPermission.Private
        };

        /// <summary>
        /// Created once per handler, so every appointment gets the same role object from
        /// GetInvitedRole.
        /// </summary>
        private readonly PermissionRole _invitedRole = PermissionRole.CreateFromId("Invited");

        public GwBackendPermissionHandler(IBackendSession backendSession)
            : base(backendSession)
        {
        }

        public override IEnumerable<int> GetAllOfTypeOwnerIdCandidates(UserType userType)
        {
            // Any user type other than Owner gets no candidates; Owner gets exactly one, the id 0.
            if (userType != UserType.Owner)
            {
                return Enumerable.Empty<int>();
            }

            int[] candidates = { 0 };
            return candidates;
        }

        protected override IEnumerable<PermissionLevelDescriptor<PermissionRight>> GetDirectPermissionLevels()
        {
            // As an iterator, this body runs only when the result is enumerated, and it fetches
            // the available set again on each enumeration.
            var availablePermissions = GetAvailablePermissions();
            foreach (var permissionLevel in SupportedDirectPermissionLevels)
            {
                var isAvailable = IsPermissionAvailable(availablePermissions, permissionLevel, DirectPermissionLevelConstants);
                // Every supported level is yielded, available or not. The second argument is true
                // when the level's constant is absent, for example for Delete under the fallback
                // set.
                yield return new PermissionLevelDescriptor<PermissionRight>(permissionLevel, !isAvailable);
            }
        }

        protected override IEnumerable<PermissionLevelDescriptor<ForeignEditPermission>> GetForeignEditPermissionLevels()
        {
            var availablePermissions = GetAvailablePermissions();
            foreach (var permissionLevel in SupportedForeignEditPermissionLevels)
            {
                var isAvailable = IsPermissionAvailable(availablePermissions, permissionLevel, ForeignEditPermissionLevelConstants);
                // Confidential and Private are flagged the same way. Both are in the fallback set,
                // so they count as available when nothing is configured.
                yield return new PermissionLevelDescriptor<ForeignEditPermission>(permissionLevel, !isAvailable);
            }
        }

        public override PermissionRole GetDefaultRole(ObjectTypeName objectTypeName)
        {
            return PermissionRole.Empty;
        }

        public override PermissionRole GetRoleForUserField(ObjectTypeName objectTypeName, FieldName fieldName)
        {
            return PermissionRole.Empty;
        }

        public override PermissionRole GetInvitedRole(ObjectTypeName objectTypeName)
        {
            return objectTypeName == ObjectTypeNames.Appointment ? _invitedRole : PermissionRole.Empty;
        }
    }
}

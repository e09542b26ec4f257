/*
 * Gives the permission handler fixed tables and rules for a set of known object types. Each
 * instance builds two lookups: a default role per object type, and a role per object type and user
 * field pair. Unknown keys resolve to PermissionRole.Empty instead of failing. The handler also
 * picks owner ID candidates by user type. It lists the direct and foreign-edit permission levels,
 * filtered against what the base class reports as available, and marks most of them hidden.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Collection;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Permission
{
    public class OpenBackendPermissionHandler : BackendPermissionHandlerBase
    {
        /// <summary>
        /// One role per object type; GetDefaultRole returns PermissionRole.Empty for any type not
        /// listed here.
        /// </summary>
        private readonly IDictionary<ObjectTypeName, PermissionRole> _defaultRoles;
        /// <summary>
        /// Keyed first by object type, then by field name, so one type can map several fields to
        /// different roles, as PROJECT does with PROJECTOWNER and PROJECTDEPUTY.
        /// </summary>
        private readonly TwoLevelKeyDictionary<ObjectTypeName, FieldName, PermissionRole> _userFieldRoles;

        /// <summary>
        /// Group IDs returned only by GetAllOfTypeOwnerIdCandidates.
        /// </summary>
        private const int ID_ALL_USERS_GROUP = -8;
        private const int ID_ALL_RESOURCES_GROUP = -9;

        public OpenBackendPermissionHandler(IBackendSession backendSession) : base(backendSession)
        {
            // Both tables are filled once per instance with fixed entries and are never changed
            // afterwards.
            _defaultRoles = new Dictionary<ObjectTypeName, PermissionRole>
            {
                { (ObjectTypeName)"APPOINTMENT", PermissionRole.CreateFromId("PARTICIPANT") },
                { (ObjectTypeName)"GWOPPORTUNITY", PermissionRole.CreateFromId("PERSON_IN_CHARGE") },
                { (ObjectTypeName)"GWPHONECALL", PermissionRole.CreateFromId("PHC_USER") },
                { (ObjectTypeName)"PROJECT", PermissionRole.CreateFromId("PERSON_IN_CHARGE") },
                { (ObjectTypeName)"TODO", PermissionRole.CreateFromId("PERSON_IN_CHARGE") },
            };

            _userFieldRoles = new TwoLevelKeyDictionary<ObjectTypeName, FieldName, PermissionRole>();
            _userFieldRoles.Add((ObjectTypeName)"GWOPPORTUNITY", (FieldName)"PERSONINCHARGE", PermissionRole.CreateFromId("PERSON_IN_CHARGE"));
            _userFieldRoles.Add((ObjectTypeName)"GWOPPORTUNITY", (FieldName)"ATTORNEYINFACT", PermissionRole.CreateFromId("ATTORNEY_IN_FACT"));
            _userFieldRoles.Add((ObjectTypeName)"GWPHONECALL", (FieldName)"PHONECALLUSER", PermissionRole.CreateFromId("PHC_USER"));
            _userFieldRoles.Add((ObjectTypeName)"PROJECT", (FieldName)"PROJECTOWNER", PermissionRole.CreateFromId("PERSON_IN_CHARGE"));
            _userFieldRoles.Add((ObjectTypeName)"PROJECT", (FieldName)"PROJECTDEPUTY", PermissionRole.CreateFromId("ATTORNEY_IN_FACT"));
            _userFieldRoles.Add((ObjectTypeName)"TODO", (FieldName)"PERSONINCHARGE", PermissionRole.CreateFromId("PERSON_IN_CHARGE"));
        }

        public override IEnumerable<int> GetAllOfTypeOwnerIdCandidates(UserType userType)
        {
            // Human gives two candidates, the all-users group and 0, and Group gives only the
            // all-resources group. Robot, or any value not handled by the switch, gives an empty
            // sequence.
            switch (userType)
            {
                case UserType.Human:
                    return new[] { ID_ALL_USERS_GROUP, 0 };
                case UserType.Group:
                    return new[] { ID_ALL_RESOURCES_GROUP };
                case UserType.Robot:
                    return Enumerable.Empty<int>();
            }

            return Enumerable.Empty<int>();
        }

        /// <summary>
        /// The array order is the order in which GetDirectPermissionLevels yields the levels.
        /// </summary>
        private static readonly PermissionRight[] AllDirectPermissionLevels = new[]
        {
            PermissionRight.FullAccess,     // Vollzugriff
            PermissionRight.DoNotDelete,    // Nicht löschbar
            PermissionRight.DoNotChange,    // Nicht änderbar
            PermissionRight.ForAll,         // Für alle
            PermissionRight.CanCreate,      // Erstellen
            PermissionRight.None            // Kein Zugriff
        };

        protected override IEnumerable<PermissionLevelDescriptor<PermissionRight>> GetDirectPermissionLevels()
        {
            // The method is an iterator, so this lookup runs when the result is first enumerated,
            // not when the method is called.
            var availablePermissions = GetAvailablePermissions();

            foreach (var permissionLevel in AllDirectPermissionLevels)
            {
                // Levels that the base check reports as unavailable for the direct level constants
                // are skipped entirely, not returned as hidden.
                if (!IsPermissionAvailable(availablePermissions, permissionLevel,
                    DirectPermissionLevelConstants))
                    continue;

                // Only FullAccess and None stay visible; for example, DoNotChange, if available,
                // is yielded with Hidden set to true.
                var hidden = permissionLevel != PermissionRight.FullAccess && permissionLevel != PermissionRight.None;
                yield return new PermissionLevelDescriptor<PermissionRight>(permissionLevel, hidden);
            }
        }

        private static readonly ForeignEditPermission[] AllForeignEditPermissionLevels = new[]
        {
            ForeignEditPermission.ForeignEditPermissionAll,
            ForeignEditPermission.ForeignEditPermissionDefault,
            ForeignEditPermission.ForeignEditPermissionNone,
        };

        protected override IEnumerable<PermissionLevelDescriptor<ForeignEditPermission>> GetForeignEditPermissionLevels()
        {
            var availablePermissions = GetAvailablePermissions();

            foreach (var permissionLevel in AllForeignEditPermissionLevels)
            {
                string constant;
                // Default always passes this check. All and None are kept only if they have an
                // entry in ForeignEditPermissionLevelConstants and that constant appears in the
                // available permissions; a missing map entry also skips the level.
                if (permissionLevel != ForeignEditPermission.ForeignEditPermissionDefault &&
                    (!ForeignEditPermissionLevelConstants.TryGetValue(permissionLevel, out constant) ||
                    !availablePermissions.Contains(constant)))
                {
                    continue;
                }

                // Default is yielded every time but hidden, while All and None are visible
                // whenever they pass the check.
                var hidden = permissionLevel == ForeignEditPermission.ForeignEditPermissionDefault;
                yield return new PermissionLevelDescriptor<ForeignEditPermission>(permissionLevel, hidden);
            }
        }

        public override PermissionRole GetDefaultRole(ObjectTypeName objectTypeName)
        {
            PermissionRole role;
            return _defaultRoles.TryGetValue(objectTypeName, out role)
                ? role
                : PermissionRole.Empty;
        }

        public override PermissionRole GetRoleForUserField(ObjectTypeName objectTypeName, FieldName fieldName)
        {
            PermissionRole role;
            return _userFieldRoles.TryGetValue(objectTypeName, fieldName, out role)
                ? role
                : PermissionRole.Empty;
        }

        public override PermissionRole GetInvitedRole(ObjectTypeName objectTypeName)
        {
            // Returns Empty whatever the object type, so this handler assigns no invited role.
            return PermissionRole.Empty;
        }
    }
}

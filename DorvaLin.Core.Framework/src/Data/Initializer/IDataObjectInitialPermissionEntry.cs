/*
 * Initial direct permission entry: the owner's GUID, a role ID string and a direct permission
 * level type.
 */
using DorvaLin.Core.Framework.Data.Permission.Level;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Initializer {
    public interface IDataObjectInitialPermissionEntry {
        GUID PermissionOwnerGuid { get; }
        string RoleId { get; } // not CorePermissionRole.Id!
        CoreDirectPermissionLevelType LevelType { get; }
    }
}

/*
 * Kinds of direct permission level; after Unknown they run from NoAccess to FullAccess, with
 * implicit values 0 through 7 in declared order.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Level
{
    public enum CoreDirectPermissionLevelType
    {
        Unknown,
        NoAccess,
        Read,
        Duplicate,
        Move,
        Edit,
        Delete,
        FullAccess
    }
}

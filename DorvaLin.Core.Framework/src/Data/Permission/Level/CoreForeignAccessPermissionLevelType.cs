/*
 * Kinds of foreign access level; after Unknown they run from Private to Unrestricted, with
 * implicit values 0 through 8 in declared order.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Level
{
    public enum CoreForeignAccessPermissionLevelType
    {
        Unknown,
        Private,
        Confidential,
        Read,
        Duplicate,
        Move,
        Edit,
        Delete,
        Unrestricted
    }
}

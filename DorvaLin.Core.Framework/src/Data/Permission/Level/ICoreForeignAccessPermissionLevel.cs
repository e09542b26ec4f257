/*
 * A foreign access level whose backend value is a ForeignEditPermission, carrying its type and
 * ordered against other foreign access levels.
 */
using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Level
{
    public interface ICoreForeignAccessPermissionLevel : ICorePermissionLevel<ForeignEditPermission>, IComparable<ICoreForeignAccessPermissionLevel>
    {
        CoreForeignAccessPermissionLevelType Type { get; }
    }
}

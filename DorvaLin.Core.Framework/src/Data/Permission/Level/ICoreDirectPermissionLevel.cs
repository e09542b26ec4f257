/*
 * A direct permission level whose backend value is a PermissionRight, carrying its type and
 * ordered against other direct levels.
 */
using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Level
{
    public interface ICoreDirectPermissionLevel : ICorePermissionLevel<PermissionRight>, IComparable<ICoreDirectPermissionLevel>
    {
        CoreDirectPermissionLevelType Type { get; }
    }
}

/*
 * Direct permission level tied to a backend PermissionRight value, built on the shared level base
 * and ordered by its level type.
 */
using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Level
{
    internal class CoreDirectPermissionLevel : CorePermissionLevelBase<CoreDirectPermissionLevelType, PermissionRight>, ICoreDirectPermissionLevel
    {
        internal CoreDirectPermissionLevel(CoreDirectPermissionLevelType type, string displayName, PermissionRight? backendLevel, 
                                           bool hidden)
            : base(type, displayName, backendLevel, hidden)
        {
        }

        /// <summary>
        /// Ordering uses Type alone, so two levels of the same type compare as 0 whatever their
        /// caption, backend value or hidden flag.
        /// </summary>
        public int CompareTo(ICoreDirectPermissionLevel other)
        {
            return Type.CompareTo(other.Type);
        }
    }
}

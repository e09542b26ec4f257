/*
 * Foreign access permission level tied to a backend ForeignEditPermission value. It mirrors the
 * direct level class with a different type pair.
 */
using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Level
{
    internal class CoreForeignAccessPermissionLevel : CorePermissionLevelBase<CoreForeignAccessPermissionLevelType, ForeignEditPermission>,
                                                      ICoreForeignAccessPermissionLevel
    {
        internal CoreForeignAccessPermissionLevel(CoreForeignAccessPermissionLevelType type, string displayName, 
                                                  ForeignEditPermission? backendLevel, bool hidden)
            : base(type, displayName, backendLevel, hidden)
        {
        }

        /// <summary>
        /// Sorts on Type only, so caption, backend level and hidden flag never affect the order and
        /// equal types compare as 0.
        /// </summary>
        public int CompareTo(ICoreForeignAccessPermissionLevel other)
        {
            return Type.CompareTo(other.Type);
        }
    }
}

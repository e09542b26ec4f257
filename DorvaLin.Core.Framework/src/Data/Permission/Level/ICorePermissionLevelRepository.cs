/*
 * Supplies the direct and foreign access levels available for an object type, and builds Unknown
 * levels from an optional backend value that may be null.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Level
{
    internal interface ICorePermissionLevelRepository
    {
        IReadOnlyCollection<ICoreDirectPermissionLevel> GetDirectPermissionLevels(ObjectType objectType);
        ICoreDirectPermissionLevel CreateUnknownDirectPermissionLevel(PermissionRight? backendLevel);

        /// <summary>
        /// Foreign access levels also depend on the isExchangeSyncRecord flag, so one object type
        /// can yield two different lists.
        /// </summary>
        IReadOnlyCollection<ICoreForeignAccessPermissionLevel> GetForeignAccessPermissionLevels(ObjectType objectType, bool isExchangeSyncRecord);
        ICoreForeignAccessPermissionLevel CreateUnknownForeignAccessPermissionLevel(ForeignEditPermission? backendLevel);
    }
}

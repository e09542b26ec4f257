/*
 * Builds the direct and foreign access permission level lists from the levels the backend
 * permission handler reports. Each backend level is looked up in a static map; those without an
 * entry are dropped. The rest get a core type, a localized caption, the backend value and the
 * backend hidden flag. Both lists come from factories handed to SessionAwareLazy holders with the
 * cache manager and are read through Value. For a backend value outside the lists, callers can ask
 * for a hidden level of type Unknown that carries that value.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend.Services.Permission;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Level
{
    internal class CorePermissionLevelRepository : ICorePermissionLevelRepository
    {
        private readonly IBackendPermissionHandler _backendPermissionHandler;
        private readonly SessionAwareLazy<CoreDirectPermissionLevel[]> _directLevelsLazy;
        private readonly SessionAwareLazy<CoreForeignAccessPermissionLevel[]> _foreignAccessLevelsLazy;

        public CorePermissionLevelRepository(IBackendPermissionHandler backendPermissionHandler,
                                             ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _backendPermissionHandler = backendPermissionHandler;

            // ToArray forces the yield iterator to run in full inside the factory. The stored
            // value is then a finished array, not a query that would read the handler again on
            // each enumeration.
            _directLevelsLazy = new SessionAwareLazy<CoreDirectPermissionLevel[]>(sessionAwareCacheManager,
                () => CalculateDirectLevels().ToArray());

            _foreignAccessLevelsLazy = new SessionAwareLazy<CoreForeignAccessPermissionLevel[]>(sessionAwareCacheManager,
                () => CalculateForeignAccessLevels().ToArray());
        }

        public IReadOnlyCollection<ICoreDirectPermissionLevel> GetDirectPermissionLevels(ObjectType objectType)
        {
            // Returns the stored array itself, exposed as a read-only collection.
            return _directLevelsLazy.Value;
        }

        public ICoreDirectPermissionLevel CreateUnknownDirectPermissionLevel(PermissionRight? backendLevel)
        {
            // A new level is built on each call. It is marked hidden, captioned with the
            // unknown-status string, and keeps the given backend value, which may be null.
            return new CoreDirectPermissionLevel(CoreDirectPermissionLevelType.Unknown,
                                                 Strings.PermissionStatusUnknown, backendLevel, true);
        }

        private IEnumerable<CoreDirectPermissionLevel> CalculateDirectLevels()
        {
            // Results keep the order in which the handler reports its levels; the map does not
            // reorder them.
            foreach (var permissionLevel in _backendPermissionHandler.DirectPermissionLevels)
            {
                CoreDirectPermissionLevelType type;
                // A right missing from the map, meaning any PermissionRight other than the six
                // listed, is skipped rather than turned into an Unknown level.
                if (!DirectPermissionMap.TryGetValue(permissionLevel.Level, out type))
                    continue;

                yield return new CoreDirectPermissionLevel(type, GetDisplayName(type), permissionLevel.Level,
                                                           permissionLevel.Hidden);
            }
        }

        /// <summary>
        /// Six backend rights map one to one onto core types of the same name.
        /// </summary>
        private static readonly Dictionary<PermissionRight, CoreDirectPermissionLevelType> DirectPermissionMap
            = new Dictionary<PermissionRight, CoreDirectPermissionLevelType>
            {
                {PermissionRight.FullAccess, CoreDirectPermissionLevelType.FullAccess},
                {PermissionRight.Delete, CoreDirectPermissionLevelType.Delete},
                {PermissionRight.Edit, CoreDirectPermissionLevelType.Edit},
                {PermissionRight.Move, CoreDirectPermissionLevelType.Move},
                {PermissionRight.Duplicate, CoreDirectPermissionLevelType.Duplicate},
                {PermissionRight.Read, CoreDirectPermissionLevelType.Read},
            };

        /// <summary>
        /// Unknown and any unlisted type get an empty caption. CalculateDirectLevels only passes
        /// mapped types here.
        /// </summary>
        private string GetDisplayName(CoreDirectPermissionLevelType type)
        {
            switch (type)
            {
                case CoreDirectPermissionLevelType.Read:
                    return Strings.PermissionOwnersWidgetByReadCaption;
                case CoreDirectPermissionLevelType.Duplicate:
                    return Strings.PermissionOwnersWidgetByDuplicateCaption;
                case CoreDirectPermissionLevelType.Move:
                    return Strings.PermissionOwnersWidgetByMoveCaption;
                case CoreDirectPermissionLevelType.Edit:
                    return Strings.PermissionOwnersWidgetByEditCaption;
                case CoreDirectPermissionLevelType.Delete:
                    return Strings.PermissionOwnersWidgetByDeleteCaption;
                case CoreDirectPermissionLevelType.FullAccess:
                    return Strings.PermissionOwnersWidgetByFullAccessCaption;
                default:
                    return string.Empty;
            }
        }

        public IReadOnlyCollection<ICoreForeignAccessPermissionLevel> GetForeignAccessPermissionLevels(ObjectType objectType,
                                                                                                       bool isExchangeSyncRecord)
        {
            var levels = _foreignAccessLevelsLazy.Value;

            // Exchange sync records are offered only Private and Read, so with all eight mapped
            // levels present the filter leaves two, in the handler's order. Each such call builds
            // a new array, while other calls return the shared one.
            if (isExchangeSyncRecord)
                return
                    levels.Where(
                        level =>
                            level.Type == CoreForeignAccessPermissionLevelType.Private ||
                            level.Type == CoreForeignAccessPermissionLevelType.Read).ToArray();

            return levels;
        }

        public ICoreForeignAccessPermissionLevel CreateUnknownForeignAccessPermissionLevel(ForeignEditPermission? backendLevel)
        {
            return new CoreForeignAccessPermissionLevel(CoreForeignAccessPermissionLevelType.Unknown,
                                                        Strings.PermissionStatusUnknown, backendLevel, true);
        }

        private IEnumerable<CoreForeignAccessPermissionLevel> CalculateForeignAccessLevels()
        {
            foreach (var permissionLevel in _backendPermissionHandler.ForeignEditPermissionLevels)
            {
                CoreForeignAccessPermissionLevelType type;
                // As with direct levels, backend values without a map entry are left out rather
                // than reported as Unknown.
                if (!ForeignAccessPermissionMap.TryGetValue(permissionLevel.Level, out type))
                    continue;

                yield return new CoreForeignAccessPermissionLevel(type, GetDisplayName(type), permissionLevel.Level,
                                                                  permissionLevel.Hidden);
            }
        }

        /// <summary>
        /// Eight backend values are mapped. FullAccess is the only one whose core name differs; it
        /// becomes Unrestricted.
        /// </summary>
        private static readonly Dictionary<ForeignEditPermission, CoreForeignAccessPermissionLevelType>
            ForeignAccessPermissionMap
                = new Dictionary<ForeignEditPermission, CoreForeignAccessPermissionLevelType>
                {
                    {ForeignEditPermission.FullAccess, CoreForeignAccessPermissionLevelType.Unrestricted},
                    {ForeignEditPermission.Delete, CoreForeignAccessPermissionLevelType.Delete},
                    {ForeignEditPermission.Edit, CoreForeignAccessPermissionLevelType.Edit},
                    {ForeignEditPermission.Move, CoreForeignAccessPermissionLevelType.Move},
                    {ForeignEditPermission.Duplicate, CoreForeignAccessPermissionLevelType.Duplicate},
                    {ForeignEditPermission.Read, CoreForeignAccessPermissionLevelType.Read},
                    {ForeignEditPermission.Confidential, CoreForeignAccessPermissionLevelType.Confidential},
                    {ForeignEditPermission.Private, CoreForeignAccessPermissionLevelType.Private},
                };

        /// <summary>
        /// The overload is chosen by the argument's type. Unrestricted takes the Full caption, and
        /// Unknown or anything unlisted gets an empty string.
        /// </summary>
        private string GetDisplayName(CoreForeignAccessPermissionLevelType type)
        {
            switch (type)
            {
                case CoreForeignAccessPermissionLevelType.Private:
                    return Strings.ForeignEditPermissionPrivate;
                case CoreForeignAccessPermissionLevelType.Confidential:
                    return Strings.ForeignEditPermissionConfidential;
                case CoreForeignAccessPermissionLevelType.Read:
                    return Strings.ForeignEditPermissionRead;
                case CoreForeignAccessPermissionLevelType.Duplicate:
                    return Strings.ForeignEditPermissionDuplicate;
                case CoreForeignAccessPermissionLevelType.Move:
                    return Strings.ForeignEditPermissionMove;
                case CoreForeignAccessPermissionLevelType.Edit:
                    return Strings.ForeignEditPermissionEdit;
                case CoreForeignAccessPermissionLevelType.Delete:
                    return Strings.ForeignEditPermissionDelete;
                case CoreForeignAccessPermissionLevelType.Unrestricted:
                    return Strings.ForeignEditPermissionFull;
                default:
                    return string.Empty;
            }
        }
    }
}

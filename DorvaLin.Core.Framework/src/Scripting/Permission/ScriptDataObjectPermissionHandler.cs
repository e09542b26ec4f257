/*
 * Exposes one data object's permissions to scripts: an external (foreign-access) level, and a set
 * of direct entries that each pair an owner and a role with a level. Script calls pass loose
 * values such as ints, doubles, strings, dictionaries and wrapper objects. These are turned into
 * core levels and roles through the injected permission handler, and every change is written back
 * through that same handler. Set and Elevate share one write path and differ only in the predicate
 * that decides whether an existing entry is overwritten. Reads return entries wrapped as
 * ScriptPermissionEntry, built with the owner factory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Data.Handler.Permission;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Permission.Role;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Permission
{

    public class ScriptDataObjectPermissionHandler : ScriptObjectBase
    {

        private readonly IScriptPermissionOwnerFactory _scriptPermissionOwnerFactory;
        private readonly ICorePermissionHandler _permissionHandler;

        public ScriptDataObjectPermissionHandler(IScriptPermissionOwnerFactory scriptPermissionOwnerFactory, ICorePermissionHandler permissionHandler)
        {
            _scriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
            _permissionHandler = permissionHandler;
        }

        /// <summary>
        /// Gets the external permission level of the data object
        /// </summary>
        [ScriptObjectMethod("getExternal")]
        public int? GetExternal()
        {
            // The mapping yields a nullable value, so a core type with no script counterpart
            // reaches the script as null.
            ScriptExternalPermissionLevel? scriptExternalPermissionLevel =
                _permissionHandler.ForeignAccess.Level.Type.ToScriptExternalPermissionLevel();

            return (int?)scriptExternalPermissionLevel;
        }

        /// <summary>
        /// Sets the external permission level of the data object
        /// </summary>
        /// <param name="permissionNumber">Permission level</param>
        [ScriptObjectMethod("setExternal")]
        public void SetExternal(int permissionNumber)
        {
            // Two checks give the same error: the number must name a script level, and the mapped
            // core level must be one the handler offers.
            if (!System.Enum.IsDefined(typeof(ScriptExternalPermissionLevel), permissionNumber))
            {
                throw new ArgumentException($"Permission level \"{permissionNumber}\" not available");
            }

            var permissionLevelType =
                ((ScriptExternalPermissionLevel)permissionNumber).ToCoreForeignAccessPermissionLevel();

            if (!permissionLevelType.HasValue ||
                !_permissionHandler.ForeignAccess.TryGetLevel(permissionLevelType.Value, out var permissionLevel))
            {
                throw new ArgumentException($"Permission level \"{permissionNumber}\" not available");
            }

            _permissionHandler.ForeignAccess.Level = permissionLevel;
        }

        /// <summary>
        /// Sets the external permission level to <see cref="ScriptExternalPermissionLevel.Private"/> of the data object
        /// </summary>
        [ScriptObjectMethod("setPrivate")]
        public void SetPrivate()
        {
            // Unlike SetExternal, an unavailable Private level is silently ignored instead of
            // raising an error.
            if (!_permissionHandler.ForeignAccess.TryGetLevel(CoreForeignAccessPermissionLevelType.Private, out var permissionLevel))
            {
                return;
            }

            _permissionHandler.ForeignAccess.Level = permissionLevel;
        }


        /// <summary>
        /// Gets all high level permissions
        /// </summary>
        [ScriptObjectMethod("getDirect")]
        public IEnumerable<ScriptPermissionEntry> GetDirect(object query = null)
        {
            // The filter runs after deduplication, so it sees only the one entry kept per owner,
            // and a role query cannot match that owner's other entries. The result is deferred and
            // reads the handler's entries when the script enumerates it.
            var filter = CreateEntryFilter(query);

            return GetDistinctDirectPermissionEntries()
                .Where(filter.Matches)
                .Select(CreateScriptEntry);
        }


        /// <summary>
        /// Sets or changes the high level permission to the requested value
        /// </summary>
        [ScriptObjectMethod("set")]
        public void Set(object ownerOrEntries, int? permission = null, string role = null)
        {
            // Writes whenever the requested level differs from the current one, so it can also
            // lower a level.
            SetDirect(ownerOrEntries, permission, role, (currentLevel, newLevel) => newLevel != currentLevel);
        }


        /// <summary>
        /// Tries to grant a higher high level permission. Do nothing if current permission is higher as requested value
        /// </summary>
        [ScriptObjectMethod("elevate")]
        public void Elevate(object ownerOrEntries, int? permission = null, string role = null)
        {
            // Levels compare by enum number, so with a current level of 2, a request of 1 or 2 is
            // skipped and a request of 3 is written.
            SetDirect(ownerOrEntries, permission, role, (currentLevel, newLevel) => (int)newLevel > (int)currentLevel);
        }


        /// <summary>
        /// Replaces all high level permissions with the given entries
        /// </summary>
        [ScriptObjectMethod("replace")]
        public void Replace(object[] entries)
        {
            // Cast throws InvalidCastException if any element is not a ScriptPermissionEntry, and
            // ToArray forces this before Replace is reached.
            _permissionHandler.Direct.Replace(entries.Cast<ScriptPermissionEntry>().Select(entry => entry.PermissionEntry).ToArray());
        }


        /// <summary>
        /// Replaces all high level permissions with those of the given data object
        /// </summary>
        [ScriptObjectMethod("replaceFrom")]
        public void ReplaceFrom(Data.ScriptCoreDataObject dataObject)
        {
            // Copies the source object's raw direct entries, not the per-owner deduplicated view
            // that GetDirect returns.
            _permissionHandler.Direct.Replace(dataObject.Permissions.GetDirectPermissionEntries());
        }

        /// <summary>
        /// Removes the current direct permission entry for the desired permission owner and role.
        /// </summary>
        [ScriptObjectMethod("remove")]
        public void Remove(ScriptPermissionOwner owner, string role = null)
        {
            // A null role matches any role, so only the owner's first entry is removed and any
            // others stay. Role ids compare with case-sensitive string equality.
            var permissionEntry = GetDirectPermissionEntries().Where(entry => role == null || role.Equals(entry.Role.Id)).FirstOrDefault(entry => entry.Owner.Equals(owner.PermissionOwner));

            if (permissionEntry != null)
            {
                _permissionHandler.Direct.Remove(permissionEntry);
            }
        }

        #region Helper
        
        private void SetDirect(object ownerOrEntries, int? permission, string role, Func<CoreDirectPermissionLevelType, CoreDirectPermissionLevelType, bool> predicate)
        {
            // For an array, each entry's own owner, level and role are used, and the permission
            // and role arguments are ignored. A value of any other type does nothing and raises no
            // error.
            if (ownerOrEntries is ScriptPermissionEntry[] entries)
            {
                SetDirect(entries.Select(entry => entry.PermissionEntry), predicate);
            } else if (ownerOrEntries is ScriptPermissionOwner owner)
            {
                SetDirect(owner.PermissionOwner, GetPermissionLevel(permission), GetPermissionRole(role), predicate);
            }
        }


        private void SetDirect(IEnumerable<ICoreDirectPermissionEntry> entries, Func<CoreDirectPermissionLevelType, CoreDirectPermissionLevelType, bool> predicate)
        {
            // Running the loop inside BatchChange groups all writes into one handler batch, and
            // the projected entries are only enumerated here.
            _permissionHandler.Direct.BatchChange(() =>
            {
                foreach (var entry in entries)
                {
                    SetDirect(entry.Owner, entry.Level, entry.Role, predicate);
                }
            });
        }

        private void SetDirect(ICorePermissionOwner owner, ICoreDirectPermissionLevel level, ICorePermissionRole role, Func<CoreDirectPermissionLevelType, CoreDirectPermissionLevelType, bool> predicate)
        {


            // GetPermissionLevel returns null for a missing, undefined or unavailable level, so
            // all of these end in this one error.
            if (level == null)
            {
                throw new ArgumentException("Invalid permission value");
            }

            // A null role, which GetPermissionRole returns for an unknown id, matches the owner's
            // first entry of any role.
            var permissionEntry = GetDirectPermissionEntries().FirstOrDefault(entry => entry.Owner.Equals(owner) && (role == null || role.Equals(entry.Role)));

            // When no entry exists, the predicate is skipped and the level is always set.
            if (permissionEntry == null || predicate(permissionEntry.Level.Type, level.Type))
            {
                _permissionHandler.Direct.Set(owner, role, level);
            }
        }

        private ICoreDirectPermissionLevel GetPermissionLevel(int? permission)
        {
            // Enum.IsDefined rejects numbers outside the script enum, then the mapping and
            // TryGetLevel reject levels the handler does not support.
            if (!permission.HasValue || !Enum.IsDefined(typeof(ScriptDirectPermissionLevel), permission))
            {
                return null;
            }

            var scriptPermissionLevel = ((ScriptDirectPermissionLevel)permission).ToCoreDirectPermissionLevelType();

            if (!scriptPermissionLevel.HasValue || !_permissionHandler.Direct.TryGetLevel(scriptPermissionLevel.Value, out var permissionLevel))
            {
                return null;
            }

            return permissionLevel;
        }

        private ICorePermissionRole GetPermissionRole(string id)
        {
            // A null or empty id means the empty role, and any other id builds a role. Either is
            // resolved against the handler's roles, and null means unknown.
            var role = LorleRix.DomainEntity.PermissionRole.Empty;

            if (!string.IsNullOrEmpty(id))
            {
                role = LorleRix.DomainEntity.PermissionRole.CreateFromId(id);
            }

            if (!_permissionHandler.Direct.TryGetRole(role, out var permissionRole))
            {
                return null;
            }

            return permissionRole;
        } 

        private IEnumerable<ICoreDirectPermissionEntry> GetDistinctDirectPermissionEntries()
        {
            // Keeps one entry per owner Gguid. Entries with a role id sort before empty-role ones,
            // because false orders before true, and then the highest level type wins. Example: an
            // owner with an empty-role entry at level 3 and a role entry at level 1 yields the
            // role entry at level 1.
            return GetDirectPermissionEntries()
                .GroupBy(entry => entry.Owner.Gguid)
                .Select(group => group
                    .OrderBy(entry => string.IsNullOrEmpty(entry.Role?.Id))
                    .ThenByDescending(entry => entry.Level.Type)
                    .FirstOrDefault());
        }


        private IReadOnlyCollection<ICoreDirectPermissionEntry> GetDirectPermissionEntries()
        {
            return _permissionHandler.Direct.Entries;
        }

        private ScriptPermissionEntry CreateScriptEntry(ICoreDirectPermissionEntry entry)
        {
            return new ScriptPermissionEntry(_scriptPermissionOwnerFactory, entry);
        }


        private EntryFilter CreateEntryFilter(object query)
        {
            if (query == null)
            {
                return EntryFilter.Any();
            }

            // Script numbers arrive as doubles, hence the double cases. A dictionary can combine
            // owner, permission and role. An unrecognised query type matches everything, as null
            // does.
            switch (query)
            {
                case ScriptPermissionEntry entry:
                    return EntryFilter.ForEntry(entry);
                case ScriptValues.DictionaryValue optionsDictionary:
                    return EntryFilter.For(optionsDictionary["owner"] as ScriptPermissionOwner, GetScriptPermissionLevel(optionsDictionary["permission"] as double?), optionsDictionary["role"] as string);
                case ScriptPermissionOwner owner:
                    return EntryFilter.For(owner);
                case string id:
                    return EntryFilter.For(null, null, id);
                case double permission:
                    return EntryFilter.For(null, GetScriptPermissionLevel(permission));
                default:
                    return EntryFilter.Any();
            }
        }


        private ScriptDirectPermissionLevel? GetScriptPermissionLevel(double? number)
        {
            // The check truncates the double to int and the cast truncates as well, so 2.7 is
            // accepted as level 2 when 2 is defined.
            if (!number.HasValue || !Enum.IsDefined(typeof(ScriptDirectPermissionLevel), (int)number.Value))
            {
                return null;
            }

            return (ScriptDirectPermissionLevel)number.Value;
        }

        /// <summary>
        /// Tests core entries against script-side criteria. A null criterion places no restriction,
        /// so the filter from Any matches every entry.
        /// </summary>
        private class EntryFilter
        {
            private ScriptPermissionEntry _entry;
            private ScriptPermissionOwner _owner;
            private ScriptDirectPermissionLevel? _level;
            private string _role;


            public static EntryFilter Any()
            {
                return new EntryFilter();
            }


            public static EntryFilter For(ScriptPermissionOwner owner = null, ScriptDirectPermissionLevel? level = null, string role = null)
            {
                return new EntryFilter
                {
                    _owner = owner,
                    _level = level,
                    _role = role
                };
            }

            public static EntryFilter ForEntry(ScriptPermissionEntry entry)
            {
                return new EntryFilter
                {
                    _entry = entry
                };
            }


            public bool Matches(ICoreDirectPermissionEntry entry)
            {
                // An exact-entry filter takes precedence and ignores owner, level and role.
                if (_entry != null)
                {
                    return _entry.PermissionEntry.Equals(entry);
                }

                // Levels compare after mapping the core type to the script enum, so a core type
                // with no script counterpart never matches a level filter.
                return (_owner == null || _owner.PermissionOwner.Equals(entry.Owner)) && (_level == null || _level == entry.Level.Type.ToScriptDirectPermissionLevel()) && (_role == null || _role.Equals(entry.Role.Id));
            }
        }

        #endregion
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// Restricts a query of a user-sensitive object type to the records of certain permission
    /// owners (by oid or user name) and system entries (logged-in user, external access, public
    /// records), optionally in a role. A filter without entries restricts nothing.
    /// </summary>
    public class TeamFilter : IEnumerable<TeamFilterEntry>
    {
        private readonly IReadOnlyList<TeamFilterEntry> _entries;

        public ObjectTypeName ObjectTypeName { get; }

        public PermissionRole Role { get; set; } = PermissionRole.Empty;

        /// <summary>
        /// Whether the object type of the filter is user-sensitive, as its definition says; set by
        /// the factory that knows the definitions.
        /// </summary>
        public bool IsUserSensitive { get; private set; }

        /// <summary>
        /// Whether the object type's default role applies instead of Role.
        /// </summary>
        public bool UseDefaultObjectTypeRole { get; private set; }

        public bool IsEmpty => _entries.Count == 0;

        private TeamFilter(ObjectTypeName objectTypeName, IEnumerable<TeamFilterEntry> entries)
        {
            ObjectTypeName = objectTypeName;
            _entries = (entries ?? Enumerable.Empty<TeamFilterEntry>()).Where(entry => entry != null).ToList();
        }

        /// <summary>
        /// Everything the logged-in user may see: own records, public records and records shared
        /// through external access.
        /// </summary>
        public static TeamFilter CreateAllAccessible(ObjectTypeName objectTypeName)
        {
            return CreateWithEntries(objectTypeName,
                TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.LoggedInUser),
                TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.PublicRecords),
                TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.ExternalAccess));
        }

        public static TeamFilter CreateWithEntries(ObjectTypeName objectTypeName, IEnumerable<TeamFilterEntry> entries)
        {
            return new TeamFilter(objectTypeName, entries);
        }

        public static TeamFilter CreateWithEntries(ObjectTypeName objectTypeName, params TeamFilterEntry[] entries)
        {
            return new TeamFilter(objectTypeName, entries);
        }

        public static TeamFilter CreateWithEntries(ObjectTypeName objectTypeName, IEnumerable<TeamFilterEntry> entries, PermissionRole role)
        {
            return new TeamFilter(objectTypeName, entries) { Role = role };
        }

        public static TeamFilter CreateWithEntries(ObjectTypeName objectTypeName, IEnumerable<TeamFilterEntry> entries, bool isUserSensitive, bool useDefaultObjectTypeRole)
        {
            return new TeamFilter(objectTypeName, entries) { IsUserSensitive = isUserSensitive, UseDefaultObjectTypeRole = useDefaultObjectTypeRole };
        }

        public bool ContainsSystemEntry(TeamFilterSystemEntry systemEntry)
        {
            return _entries.Any(entry => entry.EntryType == TeamFilterEntryType.SystemEntry && entry.SystemEntry == systemEntry);
        }

        /// <summary>
        /// True when the filter names at least one permission owner, by oid or by user name.
        /// </summary>
        public bool ContainsAnyPermissionOwners()
        {
            return _entries.Any(entry => entry.EntryType == TeamFilterEntryType.ByOid || entry.EntryType == TeamFilterEntryType.ByUsername);
        }

        public bool ContainsNamedPermissionOwners()
        {
            return _entries.Any(entry => entry.EntryType == TeamFilterEntryType.ByUsername);
        }

        public IEnumerable<int> GetPermissionOwnerOids()
        {
            return _entries.Where(entry => entry.EntryType == TeamFilterEntryType.ByOid).Select(entry => entry.Oid).Distinct();
        }

        /// <summary>
        /// A copy in which every user name entry is replaced by the oid of the user of that name
        /// (compared without regard to case); names of no known user are dropped.
        /// </summary>
        public TeamFilter CloneAndConvertUsernameEntries(IEnumerable<UserObject> users)
        {
            var userList = (users ?? Enumerable.Empty<UserObject>()).Where(user => user != null).ToList();
            var entries = new List<TeamFilterEntry>();
            foreach (var entry in _entries)
            {
                if (entry.EntryType != TeamFilterEntryType.ByUsername)
                {
                    entries.Add(entry);
                    continue;
                }
                var user = userList.FirstOrDefault(candidate => string.Equals(candidate.DisplayName, entry.Username, StringComparison.OrdinalIgnoreCase));
                if (user != null)
                {
                    entries.Add(TeamFilterEntry.CreateByOid(user.Oid));
                }
            }
            return new TeamFilter(ObjectTypeName, entries) { Role = Role, IsUserSensitive = IsUserSensitive, UseDefaultObjectTypeRole = UseDefaultObjectTypeRole };
        }

        public IEnumerator<TeamFilterEntry> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// One entry of a team filter: a permission owner by oid or user name, or a system entry.
    /// </summary>
    public class TeamFilterEntry : IEquatable<TeamFilterEntry>
    {
        public TeamFilterEntryType EntryType { get; }

        public int Oid { get; }

        public string Username { get; }

        public TeamFilterSystemEntry? SystemEntry { get; }

        private TeamFilterEntry(TeamFilterEntryType entryType, int oid, string username, TeamFilterSystemEntry? systemEntry)
        {
            EntryType = entryType;
            Oid = oid;
            Username = username;
            SystemEntry = systemEntry;
        }

        public static TeamFilterEntry CreateByOid(int oid)
        {
            return new TeamFilterEntry(TeamFilterEntryType.ByOid, oid, null, null);
        }

        public static TeamFilterEntry CreateByUsername(string username)
        {
            return new TeamFilterEntry(TeamFilterEntryType.ByUsername, 0, username, null);
        }

        public static TeamFilterEntry CreateSystemEntry(TeamFilterSystemEntry systemEntry)
        {
            return new TeamFilterEntry(TeamFilterEntryType.SystemEntry, 0, null, systemEntry);
        }

        public bool Equals(TeamFilterEntry other)
        {
            if (ReferenceEquals(null, other)) return false;
            return EntryType == other.EntryType && Oid == other.Oid && string.Equals(Username, other.Username) && SystemEntry == other.SystemEntry;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TeamFilterEntry);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((int)EntryType * 397) ^ Oid ^ (Username?.GetHashCode() ?? 0) ^ (SystemEntry?.GetHashCode() ?? 0);
            }
        }
    }
}

/*
 * Immutable role parsed from or written to a tag of the form id or id|description. Only the id
 * counts for equality and it is compared ignoring case, so description never affects matching. A
 * null or empty id makes the role empty, and every empty role equals every other.
 */
using System;

namespace LorleRix.DomainEntity
{
    public readonly struct PermissionRole : IEquatable<PermissionRole>
    {
        public static PermissionRole Empty { get; } = new PermissionRole(string.Empty);

        public string Id { get; }
        public string Description { get; }
        public bool IsEmpty => string.IsNullOrEmpty(Id);

        public static PermissionRole CreateFromTag(string tag)
        {
            if (string.IsNullOrEmpty(tag))
                return PermissionRole.Empty;

            // Example: "admin|Full access|x" splits into three parts; the first two become id and
            // description and "x" is dropped. "|x" gives an empty id with a description, which
            // still counts as empty.
            var splits = tag.Split('|');

            if (splits.Length == 1 && !string.IsNullOrEmpty(splits[0]))
                return new PermissionRole(splits[0]);

            if (splits.Length > 1)
                return new PermissionRole(splits[0], splits[1]);

            return PermissionRole.Empty;
        }

        public static PermissionRole CreateFromId(string id)
        {
            if (string.IsNullOrEmpty(id))
                return PermissionRole.Empty;

            return new PermissionRole(id);
        }

        private PermissionRole(string id)
            : this(id, string.Empty)
        {
        }

        private PermissionRole(string id, string description)
        {
            Id = id;
            // A null description is stored as empty, so ToTag then returns the bare id with no
            // trailing separator.
            Description = description ?? string.Empty;
        }

        public string ToTag()
        {
            // The empty role has no tag and yields null, which CreateFromTag turns back into
            // Empty.
            if (string.IsNullOrEmpty(Id))
                return null;

            if (string.IsNullOrEmpty(Description))
                return Id;

            return $"{Id}|{Description}";
        }

        public override bool Equals(object obj)
        {
            if (obj is PermissionRole other)
                return Equals(other);

            return false;
        }

        public bool Equals(PermissionRole other)
        {
            return (IsEmpty && other.IsEmpty) || string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            if (string.IsNullOrEmpty(Id))
                return 0;

            // Upper-casing before hashing gives ids that differ only in case the same hash,
            // matching the case-insensitive Equals; all empty ids hash to zero.
            return Id.ToUpperInvariant().GetHashCode();
        }
    }
}

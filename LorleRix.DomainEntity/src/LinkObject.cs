/*
 * Treats a link between two records as a value: two immutable sides plus a direction and an
 * attribute, with equality over all of them so links can be compared, deduplicated or used as
 * keys. Two sides are equal when type name and GUID match and their roles match ignoring case,
 * with a null role counting as empty.
 */
using System;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A link between two records: each side names the record's type, id and role.
    /// </summary>
    public class LinkObject : IEquatable<LinkObject>
    {
        public class Side : IEquatable<Side>
        {
            public ObjectTypeName ObjectTypeName { get; }

            public GUID Guid { get; }

            public string Role { get; }

            public Side(ObjectTypeName objectTypeName, GUID guid, string role)
            {
                ObjectTypeName = objectTypeName;
                Guid = guid;
                Role = role;
            }

            public bool Equals(Side other)
            {
                if (ReferenceEquals(null, other)) return false;
                if (ReferenceEquals(this, other)) return true;
                return ObjectTypeName == other.ObjectTypeName && Guid == other.Guid && string.Equals(Role ?? string.Empty, other.Role ?? string.Empty, StringComparison.OrdinalIgnoreCase);
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as Side);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Role is left out of the hash because roles compare ignoring case and null as
                    // empty; equal sides still hash alike, e.g. with roles "Owner" and "owner".
                    return ((ObjectTypeName?.GetHashCode() ?? 0) * 397) ^ (Guid?.GetHashCode() ?? 0);
                }
            }
        }

        public Side Source { get; }

        public Side Target { get; }

        public LinkDirection Direction { get; }

        public string Attribute { get; }

        public LinkObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, string sourceRole,
                          ObjectTypeName targetObjectTypeName, GUID targetGuid, string targetRole,
                          LinkDirection direction, string attribute)
        {
            Source = new Side(sourceObjectTypeName, sourceGuid, sourceRole);
            Target = new Side(targetObjectTypeName, targetGuid, targetRole);
            Direction = direction;
            Attribute = attribute;
        }

        public bool Equals(LinkObject other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Equals(Source, other.Source) is the static object.Equals, which handles nulls and
            // then calls Side.Equals; the attribute compares like a role, so null equals empty.
            return Equals(Source, other.Source) && Equals(Target, other.Target) && Direction == other.Direction
                   && string.Equals(Attribute ?? string.Empty, other.Attribute ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as LinkObject);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The attribute is left out of the hash for the same reason as the role; the
                // direction enters as its integer value.
                return (((Source.GetHashCode() * 397) ^ Target.GetHashCode()) * 397) ^ (int)Direction;
            }
        }
    }
}

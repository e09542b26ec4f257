/*
 * Describes the target end of a link by object type, GUID, attribute, direction and two role
 * strings. Default equality and GetHashCode both use six members: ObjectTypeName, Guid, Attribute,
 * the LinkDirection string, Role1 and Role2. The Direction enum takes no part in either. A shared
 * comparer offers a looser match that ignores both roles.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity
{
    public sealed class LinkTarget
    {
        public ObjectTypeName ObjectTypeName { get; set; }

        public GUID Guid { get; set; }

        public string Attribute { get; set; }

        public LinkDirection Direction { get; set; }

        /// <summary>
        /// String form of the direction, defaulting to BIDIRECTIONAL. It is separate from the
        /// Direction enum, and setting one leaves the other as it was.
        /// </summary>
        public string LinkDirection { get; set; } = "BIDIRECTIONAL";

        public string Role1 { get; set; }

        public string Role2 { get; set; }

        #region Constructor

        public LinkTarget()
        {
        }

        /// <summary>
        /// Leaves Direction at its default enum value, LinkDirection at BIDIRECTIONAL, and both
        /// roles null.
        /// </summary>
        public LinkTarget(ObjectTypeName objectTypeName, GUID guid, string attribute = null)
        {
            ObjectTypeName = objectTypeName;
            Guid           = guid;
            Attribute      = attribute;
        }

        #endregion

        /// <summary>
        /// Assumes other is not null, because the object overload checks for null before calling
        /// this.
        /// </summary>
        private bool Equals(LinkTarget other)
        {
            return Equals(ObjectTypeName, other.ObjectTypeName) &&
                   Equals(Guid, other.Guid) &&
                   string.Equals(Attribute, other.Attribute) &&
                   string.Equals(LinkDirection, other.LinkDirection) && 
                   string.Equals(Role1, other.Role1) &&
                   string.Equals(Role2, other.Role2);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;

            return obj is LinkTarget && Equals((LinkTarget) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies by 397 and XORs in the next member's hash, with null adding
                // 0. Unchecked lets overflow wrap instead of throwing.
                var hashCode = ObjectTypeName != null ? ObjectTypeName.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (Guid != null ? Guid.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Attribute != null ? Attribute.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (LinkDirection != null ? LinkDirection.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Role1 != null ? Role1.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Role2 != null ? Role2.GetHashCode() : 0);
                return hashCode;
            }
        }

        #region ObjectTypeNameGuidAttributeComparer

        /// <summary>
        /// The comparer holds no state, so all callers share this one instance.
        /// </summary>
        private static readonly IEqualityComparer<LinkTarget> s_ObjectTypeNameGuidAttributeComparerInstance = new ObjectTypeNameGuidAttributeEqualityComparer();

        public static IEqualityComparer<LinkTarget> ObjectTypeNameGuidAttributeComparer
        {
            get { return s_ObjectTypeNameGuidAttributeComparerInstance; }
        }

        /// <summary>
        /// Two targets that differ only in Role1 or Role2 are equal here but not under Equals.
        /// </summary>
        private sealed class ObjectTypeNameGuidAttributeEqualityComparer : IEqualityComparer<LinkTarget>
        {
            public bool Equals(LinkTarget x, LinkTarget y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (x == null)
                {
                    return false;
                }

                if (y == null)
                {
                    return false;
                }

                if (x.GetType() != y.GetType())
                {
                    return false;
                }

                return Equals(x.ObjectTypeName, y.ObjectTypeName) && Equals(x.Guid, y.Guid) && string.Equals(x.Attribute, y.Attribute) &&
                       string.Equals(x.LinkDirection, y.LinkDirection);
            }

            /// <summary>
            /// Hashes the same four members that Equals compares, so equal targets hash alike. A
            /// null obj throws because its members are read directly.
            /// </summary>
            public int GetHashCode(LinkTarget obj)
            {
                unchecked
                {
                    var hashCode = obj.ObjectTypeName != null ? obj.ObjectTypeName.GetHashCode() : 0;
                    hashCode = (hashCode * 397) ^ (obj.Guid != null ? obj.Guid.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (obj.Attribute != null ? obj.Attribute.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (obj.LinkDirection != null ? obj.LinkDirection.GetHashCode() : 0);
                    return hashCode;
                }
            }
        }

        #endregion
    }
}

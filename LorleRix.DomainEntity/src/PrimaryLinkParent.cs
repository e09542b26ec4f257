/*
 * Identifies a primary link parent by object type, GUID and caption. Default Equals and
 * GetHashCode use all three members. The shared comparer applies the same three-member match, so
 * both give the same answers. Every member is settable, so changing one while the instance is a
 * key in a hash set or dictionary makes it unreachable there.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity
{
    public sealed class PrimaryLinkParent
    {
        public ObjectTypeName ObjectTypeName { get; set; }

        public GUID Guid { get; set; }

        public string Caption { get; set; }

        #region Constructor

        /// <summary>
        /// Stores the values as given without checking them, so any of them may be null.
        /// </summary>
        public PrimaryLinkParent(ObjectTypeName objectTypeName, GUID guid, string caption)
        {
            ObjectTypeName = objectTypeName;
            Guid           = guid;
            Caption        = caption;
        }

        #endregion

        /// <summary>
        /// Assumes other is not null, because the object overload checks for null first.
        /// </summary>
        private bool Equals(PrimaryLinkParent other)
        {
            return Equals(ObjectTypeName, other.ObjectTypeName) && 
                   Equals(Guid, other.Guid) &&
                   string.Equals(Caption, other.Caption);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;

            return obj is PrimaryLinkParent && Equals((PrimaryLinkParent) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies by 397 and XORs in the next hash, with null contributing 0.
                // Unchecked lets overflow wrap silently.
                var hashCode = ObjectTypeName != null ? ObjectTypeName.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (Guid != null ? Guid.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Caption != null ? Caption.GetHashCode() : 0);
                return hashCode;
            }
        }

        #region ObjectTypeNameGuidCaptionComparer

        /// <summary>
        /// The comparer has no state, so one shared instance serves all callers.
        /// </summary>
        private static readonly IEqualityComparer<PrimaryLinkParent> s_ObjectTypeNameGuidCaptionComparerInstance = new ObjectTypeNameGuidCaptionEqualityComparer();

        public static IEqualityComparer<PrimaryLinkParent> ObjectTypeNameGuidCaptionComparer
        {
            get { return s_ObjectTypeNameGuidCaptionComparerInstance; }
        }

        /// <summary>
        /// Two nulls are equal; a null and a non-null value are not.
        /// </summary>
        private sealed class ObjectTypeNameGuidCaptionEqualityComparer : IEqualityComparer<PrimaryLinkParent>
        {
            public bool Equals(PrimaryLinkParent x, PrimaryLinkParent y)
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

                return Equals(x.ObjectTypeName, y.ObjectTypeName) && Equals(x.Guid, y.Guid) && string.Equals(x.Caption, y.Caption);
            }

            /// <summary>
            /// A null obj throws NullReferenceException because its members are read directly.
            /// </summary>
            public int GetHashCode(PrimaryLinkParent obj)
            {
                unchecked
                {
                    var hashCode = obj.ObjectTypeName != null ? obj.ObjectTypeName.GetHashCode() : 0;
                    hashCode = (hashCode * 397) ^ (obj.Guid != null ? obj.Guid.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (obj.Caption != null ? obj.Caption.GetHashCode() : 0);
                    return hashCode;
                }
            }
        }

        #endregion
    }
}

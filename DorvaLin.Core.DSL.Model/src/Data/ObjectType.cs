/*
 * Identifies an object type by an app ID and a type name, and writes it as "appId.name". Instances
 * come from a pair or from parsing a fully qualified ID at its last dot. Equality, hashing and the
 * string conversion all use these two parts. Every construction raises the static InstanceCreated
 * event.
 */
using System;

namespace DorvaLin.Core.DSL.Model.Data
{
    using VelreRa.Logging;
    using LorleRix.DomainEntity;

    public class ObjectType : IEquatable<ObjectType>
    {
        #region Static

        private static readonly ILogger Logger = LogManager.Get<ObjectType>();

        private const string IdSeparator = ".";

        private const string WildcardAppId = "*";

        /// <summary>
        /// Raised synchronously from the constructor for every new instance, whichever factory
        /// created it.
        /// </summary>
        internal static event EventHandler InstanceCreated;

        #endregion

        internal string AppId { get; }

        /// <summary>
        /// An app ID of "*" marks a wildcard rather than a concrete app.
        /// </summary>
        internal bool HasWildcardAppId => WildcardAppId.Equals(AppId);

        public ObjectTypeName Name { get; }

        internal static ObjectType CreateWithAppIdAndTypeName(string appId, ObjectTypeName objectTypeName)
        {
            return new ObjectType(appId, objectTypeName);
        }

        /// <summary>
        /// Splits at the last dot, so the app ID may itself contain dots. For example, "a.b.Person"
        /// gives app ID "a.b" and name "Person". Null or empty input returns null silently; input
        /// without a dot is logged as an error and also returns null. A trailing dot, as in "a.",
        /// gives an empty name.
        /// </summary>
        internal static ObjectType CreateWithFullyQualifiedTypeId(string objectTypeId)
        {
            if (string.IsNullOrEmpty(objectTypeId))
                return null;

            var lastSeparatorCharacterIndex = objectTypeId.LastIndexOf(IdSeparator, StringComparison.Ordinal);
            if (lastSeparatorCharacterIndex < 0)
            {
                Logger.Error("An invalid object type ID was specified: \"" + objectTypeId + "\"");
                return null;
            }

            var appId = objectTypeId.Substring(0, lastSeparatorCharacterIndex);
            var objectTypeName =
                (ObjectTypeName) objectTypeId.Substring(lastSeparatorCharacterIndex + 1);

            return new ObjectType(appId, objectTypeName);
        }

        internal ObjectType(string appId, ObjectTypeName objectTypeName)
        {
            AppId = appId;
            Name = objectTypeName;

            InstanceCreated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A null ObjectType converts to a null string rather than throwing.
        /// </summary>
        public static implicit operator string(ObjectType objectType)
        {
            return objectType?.ToString();
        }

        public bool Equals(ObjectType other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }
            
            // Both parts must match; the name is compared through its own Equals override.
            return Equals(other.AppId, AppId) && Equals(other.Name, Name);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An instance of a derived type never equals a base instance, even with the same
            // parts.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ObjectType) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the same two parts that Equals compares, so equal instances hash alike.
                return (AppId.GetHashCode() ^ Name.GetHashCode());
            }
        }

        /// <summary>
        /// Goes through the static object.Equals, so two nulls are equal and a single null is not.
        /// </summary>
        public static bool operator ==(ObjectType left, ObjectType right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ObjectType left, ObjectType right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return $"{AppId}{IdSeparator}{Name}";
        }
    }
}

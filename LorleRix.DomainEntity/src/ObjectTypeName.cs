/*
 * Wraps a string as an object type name, with storage, the equality helper and the hash taken from
 * the UpperCaseString base and JSON handled by the matching converter. Implicit conversions to and
 * from string map null to null, so code can pass plain strings where a name is expected.
 */
using System;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(UpperCaseStringConverter<ObjectTypeName>))]
    public class ObjectTypeName : UpperCaseString, IEquatable<ObjectTypeName>
    {
        /// <summary>
        /// Each access builds a new instance through the implicit string conversion, so compare
        /// these with == or Equals, never by reference.
        /// </summary>
        public static ObjectTypeName SourceTypeName => (ObjectTypeName) "SOURCE";
        public static ObjectTypeName TargetTypeName => (ObjectTypeName) "TARGET";

        public ObjectTypeName(string objectTypeName) : base(objectTypeName)
        {
        }

        public static implicit operator string(ObjectTypeName objectTypeName)
        {
            return objectTypeName?.ToString();
        }

        public static implicit operator ObjectTypeName(string objectTypeName)
        {
            // A null string yields a null name, not a wrapper around null.
            return objectTypeName != null ? new ObjectTypeName(objectTypeName) : null;
        }

        public static bool operator ==(ObjectTypeName left, ObjectTypeName right)
        {
            // Static object.Equals returns true for two nulls and false for one null, and
            // otherwise calls the overridden Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(ObjectTypeName left, ObjectTypeName right)
        {
            return !Equals(left, right);
        }

        public bool Equals(ObjectTypeName other)
        {
            return this.Equals<ObjectTypeName>(other);
        }

        public sealed override bool Equals(object obj)
        {
            return this.Equals<ObjectTypeName>(obj);
        }

        /// <summary>
        /// Sealed, like Equals, so subclasses cannot split equality from hashing; both defer to the
        /// base.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return base.GetWrappedStringHashCode();
        }
    }
}

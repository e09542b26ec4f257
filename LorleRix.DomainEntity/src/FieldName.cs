/*
 * Wraps a field-name string in UpperCaseString and serializes it to JSON through
 * UpperCaseStringConverter. Implicit conversions let FieldName and string be used interchangeably.
 */
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(UpperCaseStringConverter<FieldName>))]
    public class FieldName : UpperCaseString, System.IEquatable<FieldName>
    {
        public FieldName(string fieldName) : base(fieldName)
        {
        }

        public static implicit operator string(FieldName fieldName)
        {
            return fieldName?.ToString();
        }

        /// <summary>
        /// A null string converts to a null FieldName, not to a wrapper around null.
        /// </summary>
        public static implicit operator FieldName(string fieldName)
        {
            return fieldName == null ? null : new FieldName(fieldName);
        }

        public static bool operator ==(FieldName left, FieldName right)
        {
            return System.Object.Equals(left, right);
        }

        public static bool operator !=(FieldName left, FieldName right)
        {
            return !System.Object.Equals(left, right);
        }

        public bool Equals(FieldName other)
        {
            return Equals<FieldName>(other);
        }

        /// <summary>
        /// Sealed, so subclasses cannot change equality and the operators stay consistent with
        /// GetHashCode.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return Equals<FieldName>(obj);
        }

        public sealed override int GetHashCode()
        {
            return GetWrappedStringHashCode();
        }
    }
}

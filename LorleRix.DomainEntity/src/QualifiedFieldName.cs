/*
 * Pairs an object type name with a field name and can be built from one string by converting it to
 * FieldName, whose ExtractObjectTypeNameAndFieldName splits it into the two parts. Equality and
 * hashing combine both parts and allow either to be null. ToString joins the parts with a dot.
 */
using System;

namespace LorleRix.DomainEntity
{
    public readonly struct QualifiedFieldName : IEquatable<QualifiedFieldName>
    {
        public ObjectTypeName ObjectTypeName { get; }
        public FieldName FieldName { get; }

        public QualifiedFieldName(ObjectTypeName objectTypeName, FieldName fieldName)
        {
            ObjectTypeName = objectTypeName;
            FieldName = fieldName;
        }

        public static implicit operator QualifiedFieldName(string qualifiedFieldName)
        {
            // Cast chain: the string becomes a FieldName, then the explicit FieldName conversion
            // below splits it into type and field.
            return (QualifiedFieldName) (FieldName) qualifiedFieldName;
        }

        public static explicit operator QualifiedFieldName(FieldName qualifiedFieldName)
        {
            qualifiedFieldName.ExtractObjectTypeNameAndFieldName(out var objectTypeName, out var fieldName);

            return new QualifiedFieldName(objectTypeName, fieldName);
        }

        public bool Equals(QualifiedFieldName other)
        {
            return Equals(other.ObjectTypeName, other.FieldName);
        }

        public bool Equals(ObjectTypeName otherObjectTypeName, FieldName otherFieldName)
        {
            // Static object.Equals is used so null parts compare equal to null parts without
            // throwing.
            return object.Equals(ObjectTypeName, otherObjectTypeName) && object.Equals(FieldName, otherFieldName);
        }

        public override bool Equals(object obj)
        {
            if (obj is QualifiedFieldName other)
                return Equals(other);

            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before the XOR makes the order of the two parts matter;
                // unchecked lets the product wrap instead of throwing in a checked build.
                var hashCode = ObjectTypeName?.GetHashCode() ?? 0;

                hashCode = (hashCode * 397) ^ (FieldName?.GetHashCode() ?? 0);

                return hashCode;
            }
        }

        public override string ToString()
        {
            // A default instance prints just "." because both parts are null and interpolation
            // writes null as empty.
            return $"{ObjectTypeName}.{FieldName}";
        }
    }
}

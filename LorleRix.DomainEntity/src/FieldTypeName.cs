/*
 * Wraps a field type string in the UpperCaseString base and converts implicitly to and from
 * string, with null passing through unchanged in both directions.
 */
namespace LorleRix.DomainEntity
{
    public class FieldTypeName : UpperCaseString
    {
        public FieldTypeName(string fieldType) : base(fieldType)
        {
        }

        public static implicit operator string(FieldTypeName fieldTypeName)
        {
            return ReferenceEquals(fieldTypeName, null) ? null : fieldTypeName.ToString();
        }

        public static implicit operator FieldTypeName(string fieldType)
        {
            return fieldType == null ? null : new FieldTypeName(fieldType);
        }

        public static bool IsNullOrEmpty(FieldTypeName fieldTypeName)
        {
            // Goes through the implicit string operator, so a null FieldTypeName counts as empty.
            return string.IsNullOrEmpty((string) fieldTypeName);
        }
    }
}

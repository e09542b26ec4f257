using System.Runtime.Serialization;

namespace DorvaLin.Core.DSL.Model.Data
{
    /// <summary>
    /// Only Suggestions and StringTreeSuggest carry EnumMember names, "CUSTOMSUGGESTVALUES" and
    /// "STRINGTREESUGGEST". Values follow declaration order; the names after StringTreeSuggest share
    /// the value of the type they name.
    /// </summary>
    public enum FieldType
    {
        Boolean,
        Bytes,
        DateTime,
        Decimal,
        Double,
        Int,
        Long,
        String,
        Gguid,
        Text,
        Currency,
        UserId,
        Link,

        [EnumMember(Value = "CUSTOMSUGGESTVALUES")]
        Suggestions,
        Resource,

        [EnumMember(Value = "STRINGTREESUGGEST")]
        StringTreeSuggest,

        /// <summary>
        /// The field view model factory's names for the same types.
        /// </summary>
        LongString = Text,
        ShortString = String,
        Integer = Int,
        BinaryAttachment = Bytes,
        TreeRelationship = StringTreeSuggest,
    }
}

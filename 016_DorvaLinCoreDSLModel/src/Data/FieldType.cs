using System.Runtime.Serialization;

namespace DorvaLin.Core.DSL.Model.Data
{
    /// <summary>
    /// Only Suggestions and StringTreeSuggest carry EnumMember names, "CUSTOMSUGGESTVALUES" and
    /// "STRINGTREESUGGEST". Values follow declaration order.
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
    }
}

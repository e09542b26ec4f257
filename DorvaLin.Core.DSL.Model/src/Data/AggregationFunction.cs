/*
 * Aggregation functions, each serialized by EnumMember under its upper-case name, such as
 * "AVERAGE".
 */
using System.Runtime.Serialization;

namespace DorvaLin.Core.DSL.Model.Data
{
    public enum AggregationFunction
    {
        [EnumMember(Value = "COUNT")]
        Count,
        [EnumMember(Value = "MIN")]
        Min,
        [EnumMember(Value = "MAX")]
        Max,
        [EnumMember(Value = "AVERAGE")]
        Average,
        [EnumMember(Value = "SUM")]
        Sum
    }
}

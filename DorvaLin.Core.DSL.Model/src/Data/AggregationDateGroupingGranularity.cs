/*
 * Date grouping levels for aggregation. EnumMember gives each one an upper-case serialized name,
 * with "FISCAL_YEAR" for FiscalYear and "UNDEFINED" as the first value.
 */
using System.Runtime.Serialization;

namespace DorvaLin.Core.DSL.Model.Data
{
    public enum AggregationDateGroupingGranularity
    {
        [EnumMember(Value = "UNDEFINED")]
        Undefined,
        [EnumMember(Value = "YEAR")]
        Year,
        [EnumMember(Value = "FISCAL_YEAR")]
        FiscalYear,
        [EnumMember(Value = "QUARTER")]
        Quarter,
        [EnumMember(Value = "MONTH")]
        Month,
        [EnumMember(Value = "WEEK")]
        Week,
        [EnumMember(Value = "DAY")]
        Day
    }
}

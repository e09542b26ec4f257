/*
 * Aggregations for grouped values; Count is 0, so it is the default for an unset value.
 */
namespace LorleRix.DomainEntity
{
    public enum GroupedValueAggregation
    {
        Count,

        Sum,

        Min,

        Max,

        Avg,

        None
    }
}

/*
 * Operators that compare a field in a query filter.
 */
namespace LorleRix.DomainEntity.Query
{
    public enum ComparisonOperator
    {
        Equal,
        NotEqual,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual,
        IsNull,
        IsNullOrEmpty,
        NotNull,
        Like,
        NotLike,
        NotLikeOrNull,
        In,

        /// <summary>
        /// Other names for Equal and GreaterThanOrEqual.
        /// </summary>
        EqualTo = Equal,
        /// <summary>
        /// Any member added after this one without an explicit value would get 6 and collide with
        /// IsNull, so new operators belong before the aliases.
        /// </summary>
        GreaterOrEqual = GreaterThanOrEqual
    }
}

/*
 * Defines the comparison filter for text fields by naming the operators that text allows: the
 * orders, equality and three like forms. It clones itself with the same field, operator and value.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    /// <summary>
    /// Compares a field with a text value; text can be ordered and matched with like patterns.
    /// </summary>
    public class StringComparisonFilter : ComparisonFilterBase<string>
    {
        /// <summary>
        /// One shared array serves every instance through SupportedOperators.
        /// </summary>
        private static readonly IEnumerable<ComparisonOperator> _supportedOperators = new[]
        {
            ComparisonOperator.Equal,
            ComparisonOperator.NotEqual,
            ComparisonOperator.LessThan,
            ComparisonOperator.LessThanOrEqual,
            ComparisonOperator.GreaterThan,
            ComparisonOperator.GreaterThanOrEqual,
            ComparisonOperator.Like,
            ComparisonOperator.NotLike,
            ComparisonOperator.NotLikeOrNull
        };

        protected override IEnumerable<ComparisonOperator> SupportedOperators
        {
            get { return _supportedOperators; }
        }

        public StringComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator, string value)
            : base(fieldName, comparisonOperator, value)
        {
        }

        public override IQueryFilter Clone()
        {
            // The string value is immutable, so the clone and the original can share it.
            return new StringComparisonFilter(FieldName, Operator, Value);
        }
    }
}

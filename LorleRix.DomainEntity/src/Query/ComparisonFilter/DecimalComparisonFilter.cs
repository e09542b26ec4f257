/*
 * Filters on a nullable decimal value with equality and ordering operators. The operator set is
 * checked once in the base constructor, and evaluation goes to FilterValueComparer unchanged,
 * since this class overrides neither the field read nor Compare.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    public class DecimalComparisonFilter : ComparisonFilterBase<decimal?>
    {
        #region Fields

        private static readonly IEnumerable<ComparisonOperator> _supportedOperators = new[]
        {
            ComparisonOperator.Equal,
            ComparisonOperator.NotEqual,
            ComparisonOperator.LessThan,
            ComparisonOperator.LessThanOrEqual,
            ComparisonOperator.GreaterThan,
            ComparisonOperator.GreaterThanOrEqual
        };

        #endregion


        #region Public properties

        protected override IEnumerable<ComparisonOperator> SupportedOperators
        {
            get { return _supportedOperators; }
        }

        #endregion


        #region Constructor

        public DecimalComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator, decimal? value = null)
            : base(fieldName, comparisonOperator, value)
        {

        }

        #endregion


        #region Public methods

        /// <summary>
        /// Builds a new instance rather than copying, so the operator check runs again on the copy.
        /// </summary>
        public override IQueryFilter Clone()
        {
            return new DecimalComparisonFilter(FieldName, Operator, Value);
        }

        #endregion
    }
}

/*
 * Filters on a nullable DateTime field with equality and ordering operators. Construction fails
 * with InvalidFilterException for any other operator, such as In or IsNull, and the comparison
 * itself is done by FilterValueComparer through the base class.
 */
using System;
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    public class DateTimeComparisonFilter : ComparisonFilterBase<DateTime?>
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

        /// <summary>
        /// A null value is allowed and is passed unchanged to the comparer; Clone rebuilds the
        /// filter from the same three properties.
        /// </summary>
        public DateTimeComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator,
            DateTime? value = null)
            : base(fieldName, comparisonOperator, value)
        {

        }

        #endregion


        #region Public methods

        public override IQueryFilter Clone()
        {
            return new DateTimeComparisonFilter(FieldName, Operator, Value);
        }

        #endregion
    }
}

/*
 * Tests a field against a single GUID for equality or inequality only. Other operators throw
 * InvalidFilterException at construction, and matching is delegated to FilterValueComparer through
 * the base class.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    public class GuidComparisonFilter : ComparisonFilterBase<GUID>
    {
        #region Fields

        private static readonly IEnumerable<ComparisonOperator> _supportedOperators = new[]
        {
            ComparisonOperator.Equal,
            ComparisonOperator.NotEqual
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
        /// The GUID may be null; it is passed to the comparer as is.
        /// </summary>
        public GuidComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator, GUID value = null)
            : base(fieldName, comparisonOperator, value)
        {

        }

        #endregion


        #region Public methods

        public override IQueryFilter Clone()
        {
            return new GuidComparisonFilter(FieldName, Operator, Value);
        }

        #endregion
    }
}

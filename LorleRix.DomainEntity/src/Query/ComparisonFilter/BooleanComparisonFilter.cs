/*
 * Restricts a comparison filter on a nullable bool value to equality tests. The base constructor
 * rejects any other operator with InvalidFilterException, and matching is left to the base class
 * and FilterValueComparer.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    public class BooleanComparisonFilter : ComparisonFilterBase<bool?>
    {
        #region Fields

        /// <summary>
        /// This list is shared by every instance and is read by the base constructor, so it must be
        /// a static list rather than something this constructor sets.
        /// </summary>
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

        public BooleanComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator, bool? value = null)
            : base(fieldName, comparisonOperator, value)
        {

        }

        #endregion


        #region Public methods

        public override IQueryFilter Clone()
        {
            return new BooleanComparisonFilter(FieldName, Operator, Value);
        }

        #endregion
    }
}

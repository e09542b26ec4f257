/*
 * Tests only whether a field is null, or null or empty. It therefore takes no value and replaces
 * the base comparison with its own switch on the operator.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    public class NullComparisonFilter : ComparisonFilterBase<object>
    {
        #region Fields

        private static readonly IEnumerable<ComparisonOperator> _supportedOperators = new[]
        {
            ComparisonOperator.IsNull,
            ComparisonOperator.IsNullOrEmpty,
            ComparisonOperator.NotNull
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
        /// Passes null as the value, which this class never reads.
        /// </summary>
        public NullComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator)
            : base(fieldName, comparisonOperator, null)
        {

        }

        #endregion


        #region Protected methods

        protected override bool Compare(object fieldValue, object filterValue)
        {
            switch (Operator)
            {
                case ComparisonOperator.IsNull:
                    return fieldValue == null;

                case ComparisonOperator.IsNullOrEmpty:
                    // An empty string passes this test. Any other non-null value, for example 0 or
                    // an empty list, fails it, and a missing field counts as null.
                    var field = fieldValue as string;
                    return field == null ? fieldValue == null : string.IsNullOrEmpty(field);

                case ComparisonOperator.NotNull:
                    return fieldValue != null;

                // The constructor accepts only the three operators above, so this branch is not
                // reached by a constructed filter.
                default:
                    return false;
            }
        }

        #endregion


        #region Public methods

        public override IQueryFilter Clone()
        {
            return new NullComparisonFilter(FieldName, Operator);
        }

        #endregion
    }
}

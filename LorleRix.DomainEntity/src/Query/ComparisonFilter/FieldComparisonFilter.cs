/*
 * Compares one field of a data object with another field of the same object rather than with a
 * constant. Value holds the second field's name and is resolved for each object in GetFilterValue.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    public class FieldComparisonFilter : ComparisonFilterBase<string>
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

        public FieldComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator, string targetFieldReference)
            : base(fieldName, comparisonOperator, targetFieldReference)
        {

        }

        #endregion


        protected override object GetFilterValue(IDataObject dataObject)
        {
            // A null or empty reference gives a null filter value, so the comparer sees null and
            // no lookup is attempted.
            if (string.IsNullOrEmpty(Value))
            {
                return null;
            }

            // Only the unqualified form of the reference is looked up. A missing target field also
            // yields null.
            var targetFieldName = ((FieldName) Value).GetUnqualifiedFieldName();
            return GetDataObjectFieldValue(dataObject, targetFieldName);
        }


        public override IQueryFilter Clone()
        {
            return new FieldComparisonFilter(FieldName, Operator, Value);
        }
    }
}

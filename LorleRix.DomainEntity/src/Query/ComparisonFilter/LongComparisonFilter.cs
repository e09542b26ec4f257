/*
 * Compares a field with a nullable long using equality and ordering operators. The field's value
 * is first converted to Int64 so the comparer sees two values of the same type.
 */
using System;
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    public class LongComparisonFilter : ComparisonFilterBase<long?>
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

        public LongComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator, long? value = null)
            : base(fieldName, comparisonOperator, value)
        {

        }

        #endregion


        #region Protected methods

        /// <summary>
        /// Null stays null, so a missing field is not turned into 0. Any other value goes through
        /// Convert.ToInt64: an int 7 becomes 7L and a double 2.5 rounds to 2. A value that Convert
        /// cannot handle throws out of IsSatisfiedBy.
        /// </summary>
        protected override object GetDataObjectValue(IDataObject dataObject)
        {
            var dataObjectValue = base.GetDataObjectValue(dataObject);
            if (dataObjectValue == null)
                return null;
            return Convert.ToInt64(dataObjectValue);
        }

        #endregion


        #region Public methods

        public override IQueryFilter Clone()
        {
            return new LongComparisonFilter(FieldName, Operator, Value);
        }

        #endregion
    }
}

using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    /// <summary>
    /// Compares a selection value list field with one of its values, named by the value's GUID.
    /// </summary>
    public class SelectionValueComparisonFilter : ComparisonFilterBase<GUID>
    {
        private static readonly IEnumerable<ComparisonOperator> _supportedOperators = new[]
        {
            ComparisonOperator.Equal,
            ComparisonOperator.NotEqual
        };

        protected override IEnumerable<ComparisonOperator> SupportedOperators
        {
            get { return _supportedOperators; }
        }

        public SelectionValueComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator, GUID value)
            : base(fieldName, comparisonOperator, value)
        {
        }

        public override IQueryFilter Clone()
        {
            return new SelectionValueComparisonFilter(FieldName, Operator, Value);
        }
    }
}

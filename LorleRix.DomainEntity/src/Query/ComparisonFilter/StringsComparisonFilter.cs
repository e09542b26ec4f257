/*
 * Defines the In filter for text: the field matches when its value is one of the given strings,
 * checked by its own Compare.
 */
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    /// <summary>
    /// Matches a field whose text is one of the given values.
    /// </summary>
    public class StringsComparisonFilter : ComparisonFilterBase<IEnumerable<string>>
    {
        private static readonly IEnumerable<ComparisonOperator> _supportedOperators = new[]
        {
            ComparisonOperator.In
        };

        protected override IEnumerable<ComparisonOperator> SupportedOperators
        {
            get { return _supportedOperators; }
        }

        public StringsComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator, IEnumerable<string> values)
            : base(fieldName, comparisonOperator, values)
        {
        }

        protected override bool Compare(object fieldValue, object filterValue)
        {
            // filterValue is not used, and Value is searched instead. A null or non-string field
            // value never matches.
            return fieldValue is string text && Value.Contains(text);
        }

        public override IQueryFilter Clone()
        {
            // Copies the values into a new list, so the clone does not follow later changes to the
            // original sequence.
            return new StringsComparisonFilter(FieldName, Operator, new List<string>(Value));
        }
    }
}

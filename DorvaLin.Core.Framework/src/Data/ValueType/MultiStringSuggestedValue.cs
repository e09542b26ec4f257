/*
 * Keeps several suggested values in one string field as a comma-joined list of database values.
 * Reading splits the field on commas, trims each piece, maps it to a possible value and drops
 * pieces with no match. Writing joins the database values of the given values and stores the text
 * with SetFieldValue.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data.ValueType
{
    class MultiStringSuggestedValue : SuggestedValue
    {
        private const string VALUE_SEPARATOR = ",";

        public MultiStringSuggestedValue(ICoreField coreField, ISuggestionProvider suggestionProvider) : base(coreField, suggestionProvider)
        {
            
        }

        protected override IEnumerable<IPossibleValue> GetValues()
        {
            var values = CurrentObjectValue as string;
            if (string.IsNullOrEmpty(values)) return Enumerable.Empty<IPossibleValue>();
            return values.Split(new[] { VALUE_SEPARATOR}, System.StringSplitOptions.RemoveEmptyEntries).Select(value => value.Trim()).Select(GetPossibleValueForDatabaseValue).Where(possibleValue => possibleValue != null);
        }

        protected override void SetMultiple(IEnumerable<IPossibleValue> values)
        {
            // Null or empty database values are left out, so the joined text has no empty items;
            // for example, values a and b give "a,b".
            var ids = values.Select(possibleValue => possibleValue.GetDatabaseValue<string>()).Where(value => !string.IsNullOrEmpty(value));
            var fieldValue = string.Join(VALUE_SEPARATOR, ids);
            SetFieldValue(fieldValue);
        }
    }
}

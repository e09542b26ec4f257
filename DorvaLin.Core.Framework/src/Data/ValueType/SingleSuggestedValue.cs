/*
 * Treats a field as holding one suggested value. The current field value is mapped to a possible
 * value, which is yielded only when a match exists, so reading gives zero or one item.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data.ValueType
{
    class SingleSuggestedValue : SuggestedValue
    {
        public SingleSuggestedValue(ICoreField coreField, ISuggestionProvider suggestionProvider) : base(coreField, suggestionProvider)
        {

        }

        protected override IEnumerable<IPossibleValue> GetValues()
        {
            var value = CurrentObjectValue;
            var possibleValue = GetPossibleValueForDatabaseValue(value);
            if (possibleValue != null) yield return possibleValue;
        }

        protected override void SetMultiple(IEnumerable<IPossibleValue> values)
        {
            
        }
    }
}

/*
 * Adds nothing to SingleSuggestedValue and only hands the field and suggestion provider to its
 * constructor.
 */
using DorvaLin.Core.Framework.Data.Suggestion.Provider;

namespace DorvaLin.Core.Framework.Data.ValueType
{
    class SingleStringSuggestedValue : SingleSuggestedValue
    {
        public SingleStringSuggestedValue(ICoreField coreField, ISuggestionProvider suggestionProvider) : base(coreField, suggestionProvider)
        {
        }
    }
}

/*
 * Marker attribute for suggestion provider collection factories, with no members.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.Core.Framework.Data.Suggestion.Provider
{
    public class SuggestionProviderCollectionFactoryAttribute : AppConstructAttribute
    {
    }
}

/*
 * Marker attribute for suggestion providers; it adds nothing to AppConstructAttribute.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.Core.Framework.Data.Suggestion.Provider
{
    public class SuggestionProviderAttribute : AppConstructAttribute
    {
    }
}

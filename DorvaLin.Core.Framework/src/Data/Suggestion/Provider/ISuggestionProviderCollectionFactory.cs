/*
 * Creates the full sequence of suggestion providers.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Data.Suggestion.Provider
{
    public interface ISuggestionProviderCollectionFactory
    {
        IEnumerable<ISuggestionProvider> Create();
    }
}

/*
 * Checks whether a field of an object type has a suggestion provider, and returns that provider.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Suggestion.Provider
{
    public interface ISuggestionProviderRepository
    {
        bool HasSuggestionProvider(ObjectTypeName objectTypeName, IFieldDefinition fieldDefinition);
        ISuggestionProvider GetSuggestionProvider(ObjectTypeName objectTypeName, IFieldDefinition fieldDefinition);
    }
}

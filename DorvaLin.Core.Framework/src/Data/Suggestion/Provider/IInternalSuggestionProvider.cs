/*
 * Internal extension of a suggestion provider that maps a stored database value back to a possible
 * value and accepts an update to a mutable field definition.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using CrmSelectionValueListFieldType = LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data.Suggestion.Provider
{
    internal interface IInternalSuggestionProvider : ISuggestionProvider
    {
        CrmSelectionValueListFieldType.IPossibleValue GetSuggestionByDatabaseValue(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields, object databaseValue);

        void UpdateMutableFieldDefinition(IFieldDefinition fieldDefinition);
    }
}

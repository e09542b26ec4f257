/*
 * Supplies suggested values for one field of one object type: how many values are possible, the
 * suggestions themselves, and custom values built from a database value, with a flag saying
 * whether custom values are allowed.
 */
using System;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data.Suggestion.Provider
{
    public interface ISuggestionProvider
    {
        ObjectTypeName ObjectTypeName { get; }
        FieldName FieldName { get; }

        bool CustomValueAllowed { get; }

        /// <summary>
        /// The data references the suggestions depend on, paired with OnDependenciesChanged and a
        /// Changed event.
        /// </summary>
        DependentDataReferences Dependencies { get; }

        event EventHandler Changed;

        void OnDependenciesChanged();

        /// <summary>
        /// Cardinality and suggestions both take the data object, its field definition and the
        /// dependent field values.
        /// </summary>
        PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields);

        IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields);
        IPossibleValue CreateCustomValue(object databaseValue);
    }
}

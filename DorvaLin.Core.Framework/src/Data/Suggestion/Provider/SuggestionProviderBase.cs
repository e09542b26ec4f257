/*
 * Abstract base for suggestion providers. Subclasses supply the target object type and field, the
 * dependencies, a change event, the cardinality and the list of suggestions. The base supplies a
 * no-op hook for dependency changes and a default way to wrap a custom value.
 */
using System;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data.Suggestion.Provider
{
    public abstract class SuggestionProviderBase : ISuggestionProvider
    {
        public abstract bool CustomValueAllowed { get; }

        public abstract DependentDataReferences Dependencies { get; }

        public abstract ObjectTypeName ObjectTypeName { get; }

        public abstract FieldName FieldName { get; }

        public abstract event EventHandler Changed;

        public abstract PossibleValueCardinality GetCardinality(IDataObject dataObject, 
            IFieldDefinition fieldDefinition, IDependentFields dependentFields);

        public abstract IPossibleValueCollection GetSuggestions(IDataObject dataObject,
            IFieldDefinition fieldDefinition, IDependentFields dependentFields);

        /// <summary>
        /// Does nothing by default; subclasses override it to react when their declared
        /// dependencies change.
        /// </summary>
        public virtual void OnDependenciesChanged()
        {
        }

        public virtual IPossibleValue CreateCustomValue(object databaseValue)
        {
            // Wraps the raw database value as a custom possible value, passing null as the second
            // argument.
            return PossibleValue.CreateCustom(databaseValue, null);
        }
    }
}

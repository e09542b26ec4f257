/*
 * Supplies product version suggestions for a ticket task by returning the values configured on the
 * field definition. It declares no dependencies, and the result never depends on other task
 * fields. Exactly one value must be chosen, and free text is not accepted.
 */
using System;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using LorleRix.Backend.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    /// <summary>
    /// Passes through the values defined on the field itself and does not filter them.
    /// </summary>
    [SuggestionProvider]
    public class TaskTicketProductVersionSuggestionProvider : SuggestionProviderBase
    {
        #region --- SuggestionProviderBase ---

        public override ObjectTypeName ObjectTypeName
        {
            get { return ObjectTypeNames.Task; }
        }

        public override FieldName FieldName
        {
            // Given as a string literal rather than a FieldNames constant, so it must match the
            // field's name exactly.
            get { return "TICKET_PRODUCT_VERSION_SUGGESTIONS"; }
        }

        public override bool CustomValueAllowed
        {
            get { return false; }
        }

        public override DependentDataReferences Dependencies
        {
            // Empty because GetSuggestions reads neither the data object nor the dependent fields.
            get { return DependentDataReferences.Empty; }
        }

        public override event EventHandler Changed;

        public override void OnDependenciesChanged()
        {
            // Forwards any dependency notification straight to the Changed subscribers.
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public override PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            // Always one, whatever the object or field. This differs from the type provider, whose
            // cardinality follows the ticket flag.
            return PossibleValueCardinality.One;
        }

        /// <summary>
        /// A missing field definition or missing values gives an empty list rather than null.
        /// </summary>
        public override IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            return fieldDefinition?.PossibleValues ?? PossibleValues.Empty;
        }

        #endregion
    }
}

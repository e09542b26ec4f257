/*
 * Supplies product-usage suggestions for the field named PRODUCTVERIONSUGGESTIONS by handing back
 * the possible values already attached to the field definition it receives. Only those values may
 * be chosen, any number of them may be selected, and the provider neither depends on other fields
 * nor raises change events.
 */
using System;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    [SuggestionProvider]
    public class ProductUsageVersionSuggestionProvider : SuggestionProviderBase
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.ProductUsage;

        public override FieldName FieldName => (FieldName)"PRODUCTVERIONSUGGESTIONS";

        public override bool CustomValueAllowed => false;

        public override DependentDataReferences Dependencies => DependentDataReferences.Empty;

        /// <summary>
        /// Both accessors ignore the handler, so subscriptions are dropped.
        /// </summary>
        public override event EventHandler Changed
        {
            add { }
            remove { }
        }

        public override PossibleValueCardinality GetCardinality(IDataObject dataObject, Model.Data.IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            return PossibleValueCardinality.ZeroToN;
        }

        public override IPossibleValueCollection GetSuggestions(IDataObject dataObject, Model.Data.IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            // A null field definition, or one without possible values, yields a new empty
            // collection, so callers get a non-null result.
            return fieldDefinition?.PossibleValues ?? new PossibleValues();
        }
    }
}

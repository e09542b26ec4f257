/*
 * Builds the quantity-unit suggestions for an opportunity position on the Open backend from the
 * possible values defined on the product's quantity-unit field. GetSuggestions looks up the
 * product type definition through the injected repository and turns each product value into a
 * suggestion from its display text. It then appends the resource texts for hour and day unless an
 * entry already matches them. Free text is accepted alongside the suggestions, and with no
 * dependencies and no change notifications the list is rebuilt on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    [SuggestionProvider(Backend = XrmBackend.Open)]
    public class OpportunityPositionQuantityUnitSuggestionProviderOpen : SuggestionProviderBase
    {
        /// <summary>
        /// Source of the product type definition; it is queried on every GetSuggestions call, not
        /// cached.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.OpportunityPosition;

        public override FieldName FieldName => FieldNames.OpportunityPosition.QuantityUnit;

        public override bool CustomValueAllowed => true;

        public override DependentDataReferences Dependencies => DependentDataReferences.Empty;

        /// <summary>
        /// Both accessors ignore the handler, so subscribers are never stored or notified.
        /// </summary>
        public override event EventHandler Changed
        {
            add { }
            remove { }
        }

        public OpportunityPositionQuantityUnitSuggestionProviderOpen(IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public override PossibleValueCardinality GetCardinality(IDataObject dataObject, Model.Data.IFieldDefinition fieldDefinition, Framework.Data.FieldHandler.IDependentFields dependentFields)
        {
            return PossibleValueCardinality.ZeroToN;
        }

        public override IPossibleValueCollection GetSuggestions(IDataObject dataObject, Model.Data.IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            // A missing product type, or a product type without a quantity-unit field, yields no
            // suggestions instead of throwing.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Product, out var objectTypeDefinition) || !objectTypeDefinition.Fields.TryGetValue(FieldNames.Product.QuantityUnit, out var fieldDefinitionProduct))
            {
                return PossibleValues.Empty;
            }

            if (fieldDefinitionProduct.PossibleValues == null)
            {
                return PossibleValues.Empty;
            }

            // Each product value contributes its display text as the first constructor argument,
            // with null as the second.
            var possibleValuesList = fieldDefinitionProduct.PossibleValues.Select(possibleValue => new PossibleValue(possibleValue.GetDisplayValue<string>(), null)).ToList();

            // With no product units the hour and day texts are not added either, so an empty
            // product list gives an empty result.
            if (!possibleValuesList.Any())
            {
                return PossibleValues.Empty;
            }

            // Hour is added before day; for a product list holding one unit that matches neither
            // text, the result is that unit, then the hour text, then the day text.
            AddPossibleValueIfMissing(possibleValuesList, Strings.OpportunityPositionQuantityUnitHour);
            AddPossibleValueIfMissing(possibleValuesList, Strings.OpportunityPositionQuantityUnitDay);

            return new PossibleValues(possibleValuesList);
        }

        private void AddPossibleValueIfMissing(List<PossibleValue> possibleValueList, string displayValue)
        {
            // Each entry's database value is compared with the given text ignoring case under the
            // current culture, so a product unit that differs only in case prevents a duplicate.
            if (!possibleValueList.Any(possibleValue => string.Equals(possibleValue.GetDatabaseValue<string>(), displayValue, StringComparison.CurrentCultureIgnoreCase)))
            {
                possibleValueList.Add(new PossibleValue(displayValue, null));
            }
        }
    }
}

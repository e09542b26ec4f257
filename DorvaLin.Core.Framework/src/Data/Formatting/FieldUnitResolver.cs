/*
 * Works out the unit text to show beside a field's value by trying sources in a fixed order and
 * returning the first one that applies. The field definition's own Unit comes first. Next, only
 * when the caller asks for foreign fields, an opportunity position's quantity takes the position's
 * QuantityUnit value. Currency fields then get an ISO code from the currency service. Anything
 * else falls back to the definition's Suffix.
 */
using DorvaLin.Core.Framework.Data.Formatting.Currency;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Formatting
{
    internal class FieldUnitResolver : IFieldUnitResolver
    {
        private readonly ICurrencyService _currencyService;

        public FieldUnitResolver(ICurrencyService currencyService)
        {
            _currencyService = currencyService;
        }

        public string Resolve(IFieldDefinition fieldDefinition)
        {
            // With no data object and the default options (currency only), the quantity-unit
            // branch is skipped and the currency lookup receives a null object.
            return Resolve(fieldDefinition, null);
        }

        public string Resolve(IFieldDefinition fieldDefinition, ICoreDataObject coreDataObject, FieldUnitResolveOptions options = FieldUnitResolveOptions.IncludeCurrency)
        {
            if (!string.IsNullOrEmpty(fieldDefinition.Unit))
            {
                return fieldDefinition.Unit;
            }

            // The default options leave out IncludeForeignFields, so callers must opt in to this
            // branch. An empty QuantityUnit falls through to the currency and suffix checks.
            if (coreDataObject != null
                && options.HasFlag(FieldUnitResolveOptions.IncludeForeignFields)
                && coreDataObject.ObjectTypeName == ObjectTypeNames.OpportunityPosition
                && fieldDefinition.FieldName == FieldNames.OpportunityPosition.Quantity)
            {
                string unit = coreDataObject[FieldNames.OpportunityPosition.QuantityUnit].GetValue<string>();
                if (!string.IsNullOrEmpty(unit))
                {
                    return unit;
                }
            }

            if (options.HasFlag(FieldUnitResolveOptions.IncludeCurrency) && (fieldDefinition.FieldType == FieldType.Currency || fieldDefinition.CustomFieldType == CustomFieldType.Currency))
            {
                // A null ISO code becomes an empty string, so it does not fall through to the
                // suffix.
                return _currencyService.GetCurrencyIsoCodeForField(fieldDefinition, coreDataObject) ?? string.Empty;
            }

            // The method never returns null, so callers can append the result directly.
            return fieldDefinition.Suffix ?? string.Empty;
        }
    }
}

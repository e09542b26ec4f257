/*
 * Offers the expense currency as a choice among the ISO codes that the currency service reports
 * for the server. Each code serves as both value and label. The list has no dependencies and
 * allows at most one choice, with no custom entry.
 */
using System;
using System.Linq;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Currency;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
   public class ExpensesCurrencySuggestionProvider : SuggestionProviderBase
   {
      private readonly ICurrencyService _currencyService;

      public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Expenses;
      public override FieldName FieldName => FieldNames.Currency;
      public override bool CustomValueAllowed => false;
      public override DependentDataReferences Dependencies => DependentDataReferences.Empty;
      /// <summary>
      /// The empty accessors discard handlers, so subscribers are never notified.
      /// </summary>
      public override event EventHandler Changed {add { } remove { }}

      public ExpensesCurrencySuggestionProvider(ICurrencyService currencyService)
      {
         _currencyService = currencyService;
      }

      public override SelectionValueListFieldType.PossibleValueCardinality GetCardinality(IDataObject dataObject, DorvaLin.Core.DSL.Model.Data.IFieldDefinition fieldDefinition, IDependentFields dependentFields)
      {
         return SelectionValueListFieldType.PossibleValueCardinality.ZeroToOne;
      }

      public override SelectionValueListFieldType.IPossibleValueCollection GetSuggestions(IDataObject dataObject, DorvaLin.Core.DSL.Model.Data.IFieldDefinition fieldDefinition, IDependentFields dependentFields)
      {
         // The service is queried again on every call rather than cached here, and each call gets
         // a new collection.
         return new SelectionValueListFieldType.PossibleValues(_currencyService.GetPossibleServerCurrencyIsoCodes().Select(isoCode => new SelectionValueListFieldType.PossibleValue(isoCode, isoCode)));
      }
   }
}

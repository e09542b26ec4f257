/*
 * On the Gw backend, narrows the suggested expense types to those that map to the expense type
 * currently held in the dependent fields. Each suggested type is mapped through ExpensesUtilGw
 * using the session's expense settings, and only exact matches are kept. A change to the
 * ExpensesType field raises Changed, so the filtered list can be requested again.
 */
using System;
using System.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
   [SuggestionProvider(Backend = XrmBackend.Gw)]
   public class ExpensesGwsTypeSuggestionProvider : SuggestionProviderBase
   {
      private readonly ISession _session;

      public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Expenses;
      public override FieldName FieldName => (FieldName) "TYPE_EXPENSES_SUGGESTIONS";
      public override bool CustomValueAllowed => false;
      public override event EventHandler Changed;

      /// <summary>
      /// Built once per instance, and ExpensesType is the only field watched.
      /// </summary>
      public override DependentDataReferences Dependencies { get; } =
         DependentDataReferences.WithFields(FieldNames.Expenses.ExpensesType);

      public ExpensesGwsTypeSuggestionProvider(ISession session)
      {
         _session = session;
      }

      public override void OnDependenciesChanged()
      {
         Changed?.Invoke(this, EventArgs.Empty);
      }

      public override SelectionValueListFieldType.PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
      {
         return SelectionValueListFieldType.PossibleValueCardinality.OneToN;
      }

      public override SelectionValueListFieldType.IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
      {
         // The current type is read from the dependent fields on every call, so the filter follows
         // the latest ExpensesType value.
         var expensesType = ExpensesUtilGw.GetExpensesTypeFromDependentFields(dependentFields);

         // A null definition or null SuggestedTypes gives an empty collection rather than null.
         // Settings are read again for each suggested type through GetPossibleValueExpensesType.
         return new SelectionValueListFieldType.PossibleValues((fieldDefinition?.SuggestedTypes ?? Enumerable.Empty<SelectionValueListFieldType.SuggestedType>())
            .Where(possibleValue => GetPossibleValueExpensesType(possibleValue) == expensesType));
      }

      private ExpensesType GetPossibleValueExpensesType(SelectionValueListFieldType.SuggestedType suggestedType)
      {
         return ExpensesUtilGw.GetExpensesTypeFromGwsType(_session.Settings.Expenses, suggestedType);
      }
   }
}

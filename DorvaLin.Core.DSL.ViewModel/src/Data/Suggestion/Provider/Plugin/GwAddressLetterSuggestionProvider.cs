/*
 * Supplies salutation suggestions for the Gw address letter field. GetSuggestions wraps the field
 * definition's own possible values, or a fixed list of three German salutations when those are
 * missing. With no dependencies and a Changed event that keeps no handlers, the list is only
 * produced when GetSuggestions is called, and each call builds a new collection.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
   /// <summary>
   /// Offers letter salutations for addresses, and any free text may also be entered.
   /// </summary>
   [SuggestionProvider(Backend = XrmBackend.Gw)]
   public class GwAddressLetterSuggestionProvider : SuggestionProviderBase
   {
      /// <summary>
      /// The field this provider answers for; FieldName casts it to a FieldName.
      /// </summary>
      private const string FIELDNAME_ADDRESSLETTER_SUGGESTIONS = "ADDRESSLETTER_SUGGESTIONS";
      /// <summary>
      /// Fallback salutations addressed to a man, to a woman, and to a mixed or unknown audience,
      /// kept in this order in the list below.
      /// </summary>
      private const string ADDRESSLETTER_SUGGESTION_M_DE = "Sehr geehrter Herr";
      private const string ADDRESSLETTER_SUGGESTION_W_DE = "Sehr geehrte Frau";
      private const string ADDRESSLETTER_SUGGESTION_MW_DE = "Sehr geehrte Damen und Herren";

      public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Address;
      public override FieldName FieldName => (FieldName) FIELDNAME_ADDRESSLETTER_SUGGESTIONS;
      /// <summary>
      /// A typed salutation that matches none of the suggestions is still accepted.
      /// </summary>
      public override bool CustomValueAllowed => true;
      public override DependentDataReferences Dependencies => DependentDataReferences.Empty;
      /// <summary>
      /// Add and remove do nothing, so no subscriber is ever called. This matches the empty
      /// Dependencies.
      /// </summary>
      public override event EventHandler Changed {add { } remove { }}

      public override SelectionValueListFieldType.PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
      {
         return SelectionValueListFieldType.PossibleValueCardinality.OneToN;
      }

      public override SelectionValueListFieldType.IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
      {
         // The field's own possible values take precedence. The three built-in German salutations
         // are used only when the definition or its values are null.
         IReadOnlyCollection<SelectionValueListFieldType.IPossibleValue> possibleValues = fieldDefinition?.PossibleValues;
         // Each call wraps either the definition's own collection or a freshly built fallback
         // array.
         return new SelectionValueListFieldType.PossibleValues(possibleValues ??
                                                               new[]
                                                               {
                                                                  new SelectionValueListFieldType.PossibleValue(ADDRESSLETTER_SUGGESTION_M_DE),
                                                                  new SelectionValueListFieldType.PossibleValue(ADDRESSLETTER_SUGGESTION_W_DE),
                                                                  new SelectionValueListFieldType.PossibleValue(ADDRESSLETTER_SUGGESTION_MW_DE),
                                                               });
      }
   }
}

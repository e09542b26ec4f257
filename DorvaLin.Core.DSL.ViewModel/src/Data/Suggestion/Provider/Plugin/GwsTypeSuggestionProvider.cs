/*
 * For every object type on the Gw backend, offers the suggested types carried by the field
 * definition as a fixed, non-editable list. It has no dependencies and its Changed event never
 * fires, so the result depends only on the definition passed to each call.
 */
using System;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
   [SuggestionProvider(Backend = XrmBackend.Gw)]
   public class GwsTypeSuggestionProvider : SuggestionProviderBase
   {
      public override ObjectTypeName ObjectTypeName => FieldHandlerConstants.AllObjectTypeNames;
      public override FieldName FieldName => (FieldName) "TYPESUGGESTIONS";
      public override bool CustomValueAllowed => false;
      public override DependentDataReferences Dependencies => DependentDataReferences.Empty;
      /// <summary>
      /// The empty accessors discard handlers, so nothing is ever raised.
      /// </summary>
      public override event EventHandler Changed {add { } remove { }}

      public override SelectionValueListFieldType.PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
      {
         return SelectionValueListFieldType.PossibleValueCardinality.OneToN;
      }

      public override SelectionValueListFieldType.IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
      {
         // A null definition or null SuggestedTypes gives an empty collection instead of null.
         return new SelectionValueListFieldType.PossibleValues(fieldDefinition?.SuggestedTypes ?? Enumerable.Empty<SelectionValueListFieldType.PossibleValue>());
      }
   }
}

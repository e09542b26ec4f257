/*
 * Offers address term suggestions on the Gw backend by passing through the possible values that
 * the field definition already carries. It has no dependencies, its Changed event ignores
 * subscribers, and values outside the list are allowed.
 */
using System;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
   [SuggestionProvider(Backend = XrmBackend.Gw)]
   public class AddressTermSuggestionProviderGw : SuggestionProviderBase
   {
      public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Address;
      public override FieldName FieldName => FieldNames.Address.AddressTerm;
      public override bool CustomValueAllowed => true;
      public override DependentDataReferences Dependencies => DependentDataReferences.Empty;
      /// <summary>
      /// The empty accessors discard handlers, so this event can never reach a subscriber.
      /// </summary>
      public override event EventHandler Changed {add { } remove { }}

      public override SelectionValueListFieldType.PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
      {
         return SelectionValueListFieldType.PossibleValueCardinality.OneToN;
      }

      public override SelectionValueListFieldType.IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
      {
         // Yields null when no field definition is passed.
         return fieldDefinition?.PossibleValues;
      }
   }
}

/*
 * For every object type on the Gw backend, offers the status suggestions that belong to the
 * currently selected GwsType value. GwsType is the only dependency, and a change to it raises
 * Changed so the list is fetched again.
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
   public class GwsStatusSuggestionProvider : SuggestionProviderBase
   {
      public override ObjectTypeName ObjectTypeName => FieldHandlerConstants.AllObjectTypeNames;
      public override FieldName FieldName => (FieldName) "STATUSSUGGESTIONS";
      public override bool CustomValueAllowed => false;
      public override event EventHandler Changed;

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
         var gwsTypeValue = dependentFields.GetValue<string>(FieldNames.GwsType);

         // While no type is chosen, an empty collection is returned instead of null.
         if (string.IsNullOrEmpty(gwsTypeValue))
            return SelectionValueListFieldType.PossibleValues.Empty;

         // SuggestedTypes of the GwsType definition is indexed by the chosen type value. A missing
         // definition or a missing SuggestedTypes ends as null through the null-conditional chain,
         // and that null becomes an empty collection below.
         var possibleValuesOfType = dependentFields.GetDefinition(FieldNames.GwsType)?.SuggestedTypes?[gwsTypeValue];

         if (possibleValuesOfType == null)
            return SelectionValueListFieldType.PossibleValues.Empty;

         return new SelectionValueListFieldType.PossibleValues(possibleValuesOfType);
      }

      public override DependentDataReferences Dependencies { get; } =
         DependentDataReferences.WithFields(FieldNames.GwsType);
   }
}

/*
 * Builds one phone-selection suggestion provider per index of the address StandardPhone indexed
 * field. Each provider offers a fixed set of address phone fields as choices and depends on those
 * same phone fields. Each choice is labelled with the field's display name, or with its field name
 * when there is none. The choice list is built on the first request and kept for the life of the
 * provider, while a dependency change only raises Changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;


namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
   [SuggestionProviderCollectionFactory]
   public class AddressStandardPhoneSuggestionProviderCollectionFactory : ISuggestionProviderCollectionFactory
   {
      private static IndexedFieldName IndexedFieldName => FieldNames.Address.StandardPhoneIndex;

      public IEnumerable<ISuggestionProvider> Create()
      {
         // Select is deferred, so every enumeration of the returned sequence constructs new
         // provider instances.
         return IndexedFieldName.FieldIndices.Select(fieldIndex => new AddressStandardPhoneSuggestionProvider(fieldIndex));
      }

      internal class AddressStandardPhoneSuggestionProvider : SuggestionProviderBase
      {
         private readonly int _standardPhoneFieldIndex;
         /// <summary>
         /// One array drives both the dependency list and the possible values, so an index added
         /// here is both watched and suggested.
         /// </summary>
         private readonly int[] _phoneFieldIndices = { 2, 3, 4, 5, 7, 10 };
         /// <summary>
         /// Filled by the first GetSuggestions call and never reset within this class, so every
         /// later call returns that same collection.
         /// </summary>
         private SelectionValueListFieldType.PossibleValues _possibleValues;

         public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Address;
         public override FieldName FieldName => IndexedFieldName.Index(_standardPhoneFieldIndex);
         public override bool CustomValueAllowed => false;
         public override DependentDataReferences Dependencies => DependentDataReferences.WithFields(GetDependentFieldNames());
         public override event EventHandler Changed;

         public AddressStandardPhoneSuggestionProvider(int standardPhoneFieldIndex)
         {
            _standardPhoneFieldIndex = standardPhoneFieldIndex;
         }

         public override void OnDependenciesChanged()
         {
            Changed?.Invoke(this, EventArgs.Empty);
         }

         private IEnumerable<FieldName> GetDependentFieldNames()
         {
            return _phoneFieldIndices.Select(index => FieldNames.Address.Phone.Index(index));
         }

         public override SelectionValueListFieldType.PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
         {
            return SelectionValueListFieldType.PossibleValueCardinality.OneToN;
         }

         public override SelectionValueListFieldType.IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
         {
            return _possibleValues ?? (_possibleValues = CreatePossibleValues(dependentFields));
         }

         private SelectionValueListFieldType.PossibleValues CreatePossibleValues(IDependentFields dependentFields)
         {
            return new SelectionValueListFieldType.PossibleValues(GetPossibleValues(dependentFields));
         }

         private IEnumerable<SelectionValueListFieldType.IPossibleValue> GetPossibleValues(IDependentFields dependentFields)
         {
            foreach (var index in _phoneFieldIndices)
            {
               // Phone fields without a definition are skipped, so the list can hold fewer than
               // six entries.
               var definition = dependentFields.GetDefinition(FieldNames.Address.Phone.Index(index));
               if (definition == null)
                  continue;
               // The label falls back to the field name when the display name is null or empty;
               // the value is the index as an invariant-culture string, e.g. index 7 is stored as
               // "7".
               var value = !string.IsNullOrEmpty(definition.DisplayName) ? definition.DisplayName : (string) definition.FieldName;
               yield return new SelectionValueListFieldType.PossibleValue(index.ToString(CultureInfo.InvariantCulture), value);
            }
         }
      }
   }
}

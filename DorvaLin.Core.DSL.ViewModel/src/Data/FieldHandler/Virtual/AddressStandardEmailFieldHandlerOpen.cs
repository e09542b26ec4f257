/*
 * Exposes the address's stored standard-email index, a nullable integer, as a string suggestion
 * field for the Open backend. ExtendFieldDefinition builds the suggestions from email slots 1, 2,
 * 3 and 5, each offered only when the object type defines that slot with a non-empty display name.
 * It allows at most one choice and leaves the field's display name unchanged. GetValue returns the
 * stored index as text, and SetValue parses text back into the delegated integer field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class AddressStandardEmailFieldHandlerOpen : DelegatingFieldHandler<string, int?>
    {
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName)"ADDRESS";
        public override FieldType FieldType => FieldType.Suggestions;
        public override CustomFieldType CustomFieldType => CustomFieldType.None;
        public override FieldName DelegatedFieldName => FieldNames.Address.StandardEmailIndex;

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.PossibleValues = new PossibleValues(GetSuggestions(objectTypeDefinition));
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.ZeroToOne;
        }

        private IEnumerable<PossibleValue> GetSuggestions(ObjectTypeDefinition objectTypeDefinition)
        {
            // Slot 4 is never offered as a suggestion. A stored index of 4 still reads back as "4"
            // through GetValue.
            int[] idx = {1, 2, 3, 5};
            foreach (var index in idx)
            {
                string displayName;
                FieldDefinition standardEmailFieldDefinition;
                if (objectTypeDefinition.Fields.TryGetValue(FieldNames.Address.Email.Index(index), out standardEmailFieldDefinition))
                {
                    displayName = standardEmailFieldDefinition.DisplayName;
                }
                else
                {
                    displayName = null;
                }

                // A slot with no field definition or an empty display name is skipped. The
                // remaining values keep their own slot numbers, so "5" stays "5" even when slot 3
                // is dropped.
                if (!String.IsNullOrEmpty(displayName))
                {
                    yield return new PossibleValue(index.ToString(CultureInfo.InvariantCulture), displayName);
                }
            }
        }

        /// <summary>
        /// Returns null when no index is stored; otherwise the integer as text.
        /// </summary>
        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var indexedPhoneNumber = GetDelegatedFieldValue(dataObject);

            if (indexedPhoneNumber == null)
            {
                return null;
            }

            return indexedPhoneNumber.ToString();
        }

        /// <summary>
        /// Non-numeric, null or empty text clears the index. A parsed number is stored without
        /// being checked against the offered slots.
        /// </summary>
        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, string value)
        {
            int typedValue;
            if (Int32.TryParse(value, out typedValue))
            {
                SetDelegatedFieldValue(dataObject, typedValue);
            }
            else
            {
                SetDelegatedFieldValue(dataObject, null);
            }
        }
    }
}

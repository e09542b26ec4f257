/*
 * Exposes the address's stored standard-email index, a nullable integer, as a string suggestion
 * field for the Gw backend. ExtendFieldDefinition offers one suggestion for each email slot from 1
 * to 5 that the object type defines with a non-empty display name. It allows at most one choice
 * and sets the field's label. GetValue and SetValue convert between the suggestion text and the
 * delegated integer field, so choosing "3" stores 3 and a stored 3 reads back as "3".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class AddressStandardEmailFieldHandlerGw : DelegatingFieldHandler<string, int?>
    {
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName)"ADDRESS";
        public override FieldType FieldType => FieldType.Suggestions;
        public override CustomFieldType CustomFieldType => CustomFieldType.None;
        public override FieldName DelegatedFieldName => FieldNames.Address.StandardEmailIndex;

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.PossibleValues = new PossibleValues(GetSuggestions(objectTypeDefinition));
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.ZeroToOne;
            fieldDefinition.DisplayName = Strings.AddressDefaultEmailLabel;
        }

        /// <summary>
        /// Looks up the field definition for each email slot from 1 to 5. A slot that is absent or
        /// has an empty display name yields nothing, so if only slots 1, 2 and 4 are labelled, only
        /// "1", "2" and "4" are offered. Values are written with the invariant culture so that
        /// SetValue can parse them back.
        /// </summary>
        private IEnumerable<PossibleValue> GetSuggestions(ObjectTypeDefinition objectTypeDefinition)
        {
            foreach (var index in Enumerable.Range(1, 5))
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

                if (!String.IsNullOrEmpty(displayName))
                {
                    yield return new PossibleValue(index.ToString(CultureInfo.InvariantCulture), displayName);
                }
            }
        }

        /// <summary>
        /// Returns null when no index is stored, rather than an empty string. Otherwise it returns
        /// the integer as text, so 2 becomes "2".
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
        /// Text that does not parse as an integer, including null or empty text, clears the stored
        /// index. Parsed numbers are not checked against the offered slots, so "7" is stored as 7.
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

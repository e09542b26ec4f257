/*
 * Creates one virtual address field handler for each standard-phone index, each bound to an
 * indexed field name built from StandardPhoneIndex. The base factory calls CreateFieldHandler with
 * each index. Every resulting handler presents its delegated nullable integer as a string
 * suggestion field. It gives the field an index-numbered caption whenever no usable display name
 * is configured.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandlerCollectionFactory]
    public class AddressStandardPhoneFieldHandlerCollectionFactory : IndexedVirtualFieldHandlerCollectionFactoryBase
    {
        protected override IndexedFieldName IndexedFieldName => FieldNames.Address.StandardPhoneIndex;

        /// <summary>
        /// The same index is used twice: once to build the delegated field name, and once kept for
        /// numbering the caption.
        /// </summary>
        protected override IVirtualFieldHandler CreateFieldHandler(int fieldIndex)
        {
            return new AddressStandardPhoneFieldHandler(IndexedFieldName.Index(fieldIndex), fieldIndex);
        }

        internal class AddressStandardPhoneFieldHandler : DelegatingFieldHandler<string, int?>
        {
            /// <summary>
            /// Used only to fill the number into the caption format string.
            /// </summary>
            private readonly int _standardPhoneFieldIndex;

            public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Address;
            public override FieldType FieldType => FieldType.Suggestions;
            public override CustomFieldType CustomFieldType => CustomFieldType.None;
            public override FieldName DelegatedFieldName { get; }

            public AddressStandardPhoneFieldHandler(string fieldName, int fieldIndex)
            {
                DelegatedFieldName = fieldName;
                _standardPhoneFieldIndex = fieldIndex;
            }

            public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
            {
                // A caption that is empty, or equal to the raw delegated field name, counts as
                // unset; any other configured display name is kept. For index 2, the caption is
                // the resource format string with 2 filled in.
                if (string.IsNullOrEmpty(fieldDefinition.DisplayName) || string.Equals(fieldDefinition.DisplayName, DelegatedFieldName))
                {
                    fieldDefinition.DisplayName = string.Format(Strings.AddressFieldCaptionStandardPhone, _standardPhoneFieldIndex);
                }
            }

            /// <summary>
            /// Returns null when nothing is stored; otherwise the integer as text.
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
            /// Text that is not an integer, including null, clears the field. Text such as "4"
            /// stores 4.
            /// </summary>
            protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, string value)
            {
                int typedValue;
                if (int.TryParse(value, out typedValue))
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
}

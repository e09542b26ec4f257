/*
 * Exposes the Gw address's StandardAddressIndex as a string-valued field that reads and writes the
 * underlying nullable integer. All storage goes through the delegated field. Null and unparsable
 * values both map to 0 in either direction.
 */
using JetBrains.Annotations;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class AddressStandardAddressFieldHandler : DelegatingFieldHandler<string, int?>
    {
        public override ObjectTypeName ObjectTypeName => "ADDRESS";
        public override FieldType FieldType => FieldType.Integer;
        public override CustomFieldType CustomFieldType => CustomFieldType.None;
        public override FieldName DelegatedFieldName => FieldNames.Address.StandardAddressIndex;

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // A custom display name is kept. The resource caption is applied only when the name is
            // empty or still equals the raw delegated field name.
            if (string.IsNullOrEmpty(fieldDefinition.DisplayName) || string.Equals(fieldDefinition.DisplayName, (string)DelegatedFieldName))
            {
                fieldDefinition.DisplayName = Strings.AddressFieldCaptionStandardAddress;
            }
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // A stored 3 reads as "3"; a null stored value reads as "0" rather than null.
            return (GetDelegatedFieldValue(dataObject)?.ToString()) ?? "0";
        }

        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, string value)
        {
            // Null, empty, non-numeric or out-of-range input such as "abc" or "99999999999" fails
            // TryParse and is stored as 0, so a write always stores a number.
            if (!int.TryParse(value, out int intValue))
            {
                intValue = 0;
            }
            
            SetDelegatedFieldValue(dataObject, intValue);
        }
    }
}

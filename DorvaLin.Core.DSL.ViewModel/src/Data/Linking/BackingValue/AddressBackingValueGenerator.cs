/*
 * Builds the text stored for a link to an ADDRESS record. Company addresses give the company name
 * and the town field at index 1. Any other address type gives the full name and the company name.
 * In both cases the fields are joined by CombineFields with ", ".
 */
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking.BackingValue;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking.BackingValue
{
    [CustomBackingValueGenerator("ADDRESS")]
    public class AddressBackingValueGenerator : CustomBackingValueGeneratorBase
    {
        protected override string GenerateValue(ICoreDataObject linkedCoreDataObject)
        {
            var addressType = AddressUtil.GetAddressType(linkedCoreDataObject);

            // Company is the only type tested for; every other value returned by GetAddressType
            // takes the contact format.
            return addressType == AddressUtil.AddressType.Company ?
                GenerateCompanyValue(linkedCoreDataObject) : GenerateContactValue(linkedCoreDataObject);
        }

        private string GenerateCompanyValue(ICoreDataObject targetDataObject)
        {
            return CombineFields(targetDataObject, ", ",
                LorleRix.DomainEntity.FieldNames.Address.CompanyName, LorleRix.DomainEntity.FieldNames.Address.Town.Index(1));
        }

        private string GenerateContactValue(ICoreDataObject targetDataObject)
        {
            return CombineFields(targetDataObject, ", ",
                LorleRix.DomainEntity.FieldNames.Address.FullName, LorleRix.DomainEntity.FieldNames.Address.CompanyName);
        }
    }
}

/*
 * Builds the display text for an address linked into another object on the Open backend. Contacts
 * use the inherited contact formatting. Companies show their company name, which is combined with
 * Town.Index(1) when the link attribute is GWOP_Customer.
 */
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking.BackingValue;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking.BackingValue
{
	[CustomBackingValueGenerator("ADDRESS", Backend = XrmBackend.Open)]
	public class AddressBackingValueGeneratorOpen : AddressBackingValueGeneratorBase
	{
		protected override string GenerateValue(ICoreDataObject linkedCoreDataObject, IFieldDefinition linkFieldDefinition)
		{
			if (linkedCoreDataObject.GetAddressType() == AddressUtil.AddressType.Company)
			{
				return GenerateCompanyValue(linkedCoreDataObject, linkFieldDefinition);
			}

			return GenerateContactValue(linkedCoreDataObject, linkFieldDefinition);
		}

		private string GenerateCompanyValue(ICoreDataObject targetCoreDataObject, IFieldDefinition linkFieldDefinition)
		{
			// The attribute is compared ignoring case. A null field definition or attribute simply
			// fails the match.
			if ("GWOP_Customer".Equals(linkFieldDefinition?.LinkAttribute, System.StringComparison.OrdinalIgnoreCase))
			{
				// The company name comes first, then Town.Index(1), joined with ", " by the
				// inherited CombineFields.
				return CombineFields(targetCoreDataObject, ", ",
					FieldNames.Address.CompanyName,
					FieldNames.Address.Town.Index(1));
			}
			// Returns an empty string instead of null when the company name is missing.
			return targetCoreDataObject[FieldNames.Address.CompanyName].GetValue<string>() ?? string.Empty;
		}
	}
}

/*
 * Builds the display text for an address linked into another object on the Gw backend. A company
 * shows its company name. For the three registration link fields, a person name with the company
 * in parentheses is built. Every other case uses the inherited contact formatting.
 */
using System.Collections.Generic;
using VelreRa.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking.BackingValue;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking.BackingValue
{
	[CustomBackingValueGenerator("ADDRESS", Backend = XrmBackend.Gw)]
	public class AddressBackingValueGeneratorGw : AddressBackingValueGeneratorBase
	{
		/// <summary>
		/// Link fields whose text is built in the person-and-company form.
		/// </summary>
		private static readonly HashSet<FieldName> RegistrationLinkFieldNames = new HashSet<FieldName>
		{
			"REG_ADDSHORTINFO_LINK",
			"REG_REGSHORTINFO_LINK",
			"REG_PAYSHORTINFO_LINK"
		};

		protected override string GenerateValue(ICoreDataObject linkedCoreDataObject, IFieldDefinition linkFieldDefinition)
		{
			// The company check comes first, so a company linked through a registration field
			// still shows only its company name.
			if (linkedCoreDataObject.GetAddressType() == AddressUtil.AddressType.Company)
			{
				return GenerateCompanyValue(linkedCoreDataObject);
			}

			if (IsAddressLinkForRegistration(linkFieldDefinition?.FieldName))
			{
				return GenerateValueForRegistrationField(linkedCoreDataObject);
			}

			return GenerateContactValue(linkedCoreDataObject, linkFieldDefinition);
		}

		private bool IsAddressLinkForRegistration(FieldName fieldName)
		{
			return RegistrationLinkFieldNames.Contains(fieldName);
		}

		private string GenerateValueForRegistrationField(ICoreDataObject targetCoreDataObject)
		{
			// Missing values become empty strings, so the checks below only have to test for
			// emptiness.
			string companyName = targetCoreDataObject[FieldNames.Address.CompanyName].GetValue<string>() ?? string.Empty;
			string name = targetCoreDataObject[FieldNames.Address.Name].GetValue<string>() ?? string.Empty;
			string christianName = targetCoreDataObject[FieldNames.Address.ChristianName].GetValue<string>() ?? string.Empty;

			string personName = StringUtil.Join(", ", name, christianName);

			if (string.IsNullOrEmpty(companyName))
			{
				return personName;
			}
			if (!string.IsNullOrEmpty(personName))
			{
				// With person name P and company C the result is "P (C)". With no person name it
				// is "(C)", and with no company it is just P.
				return personName + " (" + companyName + ")";
			}
			return "(" + companyName + ")";
		}

		private string GenerateCompanyValue(ICoreDataObject targetCoreDataObject)
		{
			// Returns an empty string instead of null when the company name is missing.
			return targetCoreDataObject[FieldNames.Address.CompanyName].GetValue<string>() ?? string.Empty;
		}
	}
}

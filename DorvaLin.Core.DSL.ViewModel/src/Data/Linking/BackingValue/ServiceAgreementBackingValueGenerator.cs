/*
 * Builds the display text for a linked service agreement from its keyword and service level,
 * combined by CombineFields with ", ".
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking.BackingValue;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking.BackingValue
{
	[CustomBackingValueGenerator("ITDSA")]
	public class ServiceAgreementBackingValueGenerator : CustomBackingValueGeneratorBase
	{
		protected override string GenerateValue(ICoreDataObject linkedCoreDataObject, IFieldDefinition linkFieldDefinition)
		{
			// The keyword comes first, followed by the service level.
			return CombineFields(linkedCoreDataObject, ", ", FieldNames.Keyword, FieldNames.ServiceAgreement.ServiceLevel);
		}
	}
}

/*
 * Builds the display text for a linked product group from its BgpNumber and Keyword fields,
 * combined by CombineFields with a single space.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking.BackingValue;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking.BackingValue
{
	[CustomBackingValueGenerator("BSPRODUCTGROUP")]
	public class ProductGroupBackingValueGenerator : CustomBackingValueGeneratorBase
	{
		protected override string GenerateValue(ICoreDataObject linkedCoreDataObject, IFieldDefinition linkFieldDefinition)
		{
			// The field order sets the text order: the number first, then the keyword.
			return CombineFields(linkedCoreDataObject, " ", FieldNames.ProductGroup.BgpNumber, FieldNames.Keyword);
		}
	}
}

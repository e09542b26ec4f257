/*
 * After object types load, this marks the ProductName field of the OpportunityPosition object type
 * as mandatory. If either the object type or that field is absent, nothing changes and no error is
 * raised.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
	/// <summary>
	/// Modifies the OpportunityPosition objects type to be mandatory on field ProductName.
	/// </summary>
	[DefinitionModifier]
	public class ProductNameMandatoryModifier : DefinitionModifierBase
	{
		public override void OnObjectTypesLoaded(ICraftyAppDefinitions craftyAppDefinitions, ICraftyObjectTypeDefinitions craftyObjectTypeDefinitions)
		{
			if (craftyObjectTypeDefinitions.ObjectTypeDefinitions.TryGetValue(ObjectTypeNames.OpportunityPosition, out ObjectTypeDefinition objectTypeDefinition))
			{
				if (objectTypeDefinition.Fields.TryGetValue(FieldNames.OpportunityPosition.ProductName, out FieldDefinition fieldDefinition))
				{
					fieldDefinition.Mandatory = true;
				}
			}
		}
	}
}

/*
 * After object types load, this clears the unbounded flag on one side of the Product–ProductGroup
 * link, identified by the BELONGSTOBPRBPG link attribute, from both ends. The Product link to
 * ProductGroup gets its right side bounded, and the ProductGroup link to Product gets its left
 * side bounded. An object type missing from the definitions is skipped.
 */
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
	/// <summary>
	/// Marks the cardinality of the link between Product and ProductGroup as bounded.
	/// </summary>
	[DefinitionModifier(Backend = default(XrmBackend))]
	public class ProductGroupLinkCardinalityDefinitionModifier : DefinitionModifierBase
	{
		private const string ProductGroupLinkAttribute = "BELONGSTOBPRBPG";

		public override void OnObjectTypesLoaded(ICraftyAppDefinitions craftyAppDefinitions, ICraftyObjectTypeDefinitions craftyObjectTypeDefinitions)
		{
			if (craftyObjectTypeDefinitions.ObjectTypeDefinitions.TryGetValue(ObjectTypeNames.Product, out ObjectTypeDefinition productDefinition))
			{
				FixLinkUnboundedParameter(productDefinition, ObjectTypeNames.ProductGroup, inverted: false);
			}

			if (craftyObjectTypeDefinitions.ObjectTypeDefinitions.TryGetValue(ObjectTypeNames.ProductGroup, out ObjectTypeDefinition productGroupDefinition))
			{
				FixLinkUnboundedParameter(productGroupDefinition, ObjectTypeNames.Product, inverted: true);
			}
		}

		private void FixLinkUnboundedParameter(IObjectTypeDefinition objectTypeDefinition, ObjectTypeName targetObjectTypeName, bool inverted)
		{
			// Only the first link description to the target whose LinkAttribute matches the
			// constant by ordinal comparison is changed; any others to the same target stay as
			// they are.
			var linkDescription = objectTypeDefinition.LinkDescriptions[targetObjectTypeName]
				.FirstOrDefault(description => string.Equals(description.LinkAttribute, ProductGroupLinkAttribute));

			if (linkDescription == null) return;

			if (inverted)
			{
				linkDescription.CardinalityLeftUnbounded = false;
			}
			else
			{
				linkDescription.CardinalityRightUnbounded = false;
			}
		}
	}
}

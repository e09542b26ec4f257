/*
 * Immutable description of a parent reached through links. It holds the parent object type,
 * whether the hierarchy requires that parent, and two attributed link definitions, one for the
 * direct parent link and one for the transitive one, all fixed at construction.
 */
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Hierarchy.Definition
{
#pragma warning disable 618
	internal class CoreHierarchicalLinkBasedParentDefinition : ICoreHierarchicalLinkBasedParentDefinition
	{
		public ObjectType ObjectType { get; }

		public bool Mandatory { get; }

		public ICoreAttributedLinkDefinition DirectLinkDefinition { get; }

		public ICoreAttributedLinkDefinition TransitiveLinkDefinition { get; }

		public CoreHierarchicalLinkBasedParentDefinition(ObjectType objectType, bool mandatory, ICoreAttributedLinkDefinition directLinkDefinition, ICoreAttributedLinkDefinition transitiveLinkDefinition)
		{
			this.ObjectType = objectType;
			this.Mandatory = mandatory;
			DirectLinkDefinition = directLinkDefinition;
			TransitiveLinkDefinition = transitiveLinkDefinition;
		}
	}
}

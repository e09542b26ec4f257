using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Hierarchy.Definition
{
	/// <summary>
	/// Questions about a hierarchy that are answered through the definition repository.
	/// </summary>
	internal static class HierarchyDefinition
	{
		/// <summary>
		/// True when parentLinkParent, a parent in the chain of the record of type objectType
		/// (objectTypeName is that type's name as the chain gives it), is of the field-based
		/// parent type of the hierarchy hierarchyId of objectType. False when that hierarchy is
		/// unknown or has no field-based parent.
		/// </summary>
		public static bool IsFieldBasedParent(ICoreHierarchyDefinitionRepository hierarchyDefinitionRepository, ObjectType objectType,
			string hierarchyId, HierarchicalLinkParent parentLinkParent, ObjectTypeName objectTypeName)
		{
			var fieldBasedParent = hierarchyDefinitionRepository.GetHierarchyDefinition(objectType, hierarchyId)?.FieldBasedParent;

			return fieldBasedParent != null && fieldBasedParent.ObjectType.Name.Equals(parentLinkParent.ObjectTypeName);
		}
	}
}

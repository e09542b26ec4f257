/*
 * Immutable hierarchy for one source object type, identified by Id. It holds its link-based
 * parents in resolution order and an optional field-based parent. Parents exposes the array passed
 * to the constructor, not a copy.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Hierarchy.Definition
{
	internal class CoreHierarchyDefinition : ICoreInternalHierarchyDefinition
	{
		public string Id { get; }
		
		public ObjectType SourceObjectType { get; }
		
		public IReadOnlyList<ICoreHierarchicalParentDefinition> Parents { get; }
		
		public ICoreHierarchicalFieldBasedParentDefinition FieldBasedParent { get; }

		public CoreHierarchyDefinition(string id, ObjectType sourceObjectType, ICoreHierarchicalParentDefinition[] parents, ICoreHierarchicalFieldBasedParentDefinition fieldBasedParent)
		{
			this.Id = id;
			this.SourceObjectType = sourceObjectType;
			this.Parents = parents;
			FieldBasedParent = fieldBasedParent;
		}
	}
}

using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.Framework.Data.Hierarchy.Definition {
    internal interface ICoreHierarchyDefinitionRepository {
        /// <param name="hierarchyId">The ID of the hierarchy. Maps to the diblFlowIDFieldName field in the definition.</param>
        ICoreInternalHierarchyDefinition GetHierarchyDefinition( ObjectType objectType, string hierarchyId );
        /// <summary>
        /// Looks a definition up by the parent type and the link leading to it.
        /// </summary>
        ICoreInternalHierarchyDefinition GetHierarchyDefinition( ObjectType objectType, ObjectType parentObjectType, ICoreLinkDefinition linkDefinitionToParent );
    }
}

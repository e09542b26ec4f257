using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.Framework.Data.Handler.Hierarchy {
    /// <summary>
    /// Looks up hierarchies for the handled record, either by hierarchy id or by parent type and
    /// link.
    /// </summary>
    public interface ICoreHierarchyHandler : ICoreDataHandler {
        /// <summary>
        /// Check this before TryGetHierarchy when only availability matters.
        /// </summary>
        bool HierarchyAvailable( string hierarchyId );
        bool TryGetHierarchy( string hierarchyId, out ICoreHierarchy hierarchy );

        /// <summary>
        /// Retrieves the hierarchy instance used to manage the lineage of the current
        /// object for the given parent object type and link definition.
        /// </summary>
        bool TryGetHierarchy( ObjectType parentObjectType, ICoreLinkDefinition linkDefinitionToParent, out ICoreHierarchy hierarchy );
    }
}

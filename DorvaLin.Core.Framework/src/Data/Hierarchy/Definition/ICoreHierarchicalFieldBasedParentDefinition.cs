/*
 * Hierarchical parent definition whose parent is held in a named field.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Hierarchy.Definition {
    internal interface ICoreHierarchicalFieldBasedParentDefinition : ICoreHierarchicalParentDefinition {
        FieldName FieldName { get; }
    }
}

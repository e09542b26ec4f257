/*
 * Internal hierarchy definition that adds an identifier, the source object type and a field-based
 * parent definition.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Hierarchy.Definition {
    internal interface ICoreInternalHierarchyDefinition : ICoreHierarchyDefinition {
        string Id { get; }
        ObjectType SourceObjectType { get; }
        ICoreHierarchicalFieldBasedParentDefinition FieldBasedParent { get; }
    }
}

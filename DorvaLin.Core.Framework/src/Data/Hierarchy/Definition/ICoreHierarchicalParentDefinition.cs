/*
 * Base parent definition: the parent's object type and whether it is mandatory.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Hierarchy.Definition {
    public interface ICoreHierarchicalParentDefinition {
        ObjectType ObjectType { get; }
        bool Mandatory { get; }
    }
}

/*
 * Hierarchy definition as an indexed, read-only list of parent definitions.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Data.Hierarchy.Definition {
    public interface ICoreHierarchyDefinition {
        IReadOnlyList<ICoreHierarchicalParentDefinition> Parents { get; }
    }
}

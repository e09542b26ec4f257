/*
 * Read-only list of hierarchical parents that can produce a mutable view.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Data.Hierarchy {
    public interface ICoreHierarchicalParents : IReadOnlyList<ICoreHierarchicalParent>  {
        ICoreMutableHierarchicalParents AsMutable();
    }
}

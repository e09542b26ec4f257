/*
 * Initial hierarchy parents, listing the hierarchy IDs that have one and returning the parent
 * object per ID.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Data.Initializer {
    public interface IDataObjectInitialParents {
        IEnumerable<string> HierarchyIdsWithParents { get; }
        ICoreDataObject GetParent( string hierarchyId );
    }
}

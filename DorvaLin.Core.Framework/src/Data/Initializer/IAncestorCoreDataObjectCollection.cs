using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Hierarchy;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Initializer {
    public interface IAncestorCoreDataObjectCollection {
        /// <summary>
        /// When false, DirectAncestor and the lookups have nothing to return.
        /// </summary>
        bool HasAncestors { get; }

        /// <summary>
        /// The record this new record is created under, if there is one.
        /// </summary>
        ICoreDataObject DirectAncestor { get; }

        /// <exception cref="CoreRecordNotFoundException">
        /// Thrown when an ancestor record doesn't exist anymore.
        /// This usually means a race condition has occurred.
        /// </exception>
        Task<IEnumerable<ICoreHierarchicalParent>> GetDirectAncestorParentsAsync( string hierarchyId );

        /// <exception cref="CoreRecordNotFoundException">
        /// Thrown when an ancestor record doesn't exist anymore.
        /// This usually means a race condition has occurred.
        /// </exception>
        Task<ICoreDataObject> GetAncestorAsync( string hierarchyId, ObjectTypeName ancestorObjectTypeName );
    }
}

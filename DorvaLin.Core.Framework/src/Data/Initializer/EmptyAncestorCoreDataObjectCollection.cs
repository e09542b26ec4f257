/*
 * Stands in for an ancestor collection when a data object has none, answering every query with
 * "nothing": no ancestors, a null direct ancestor, no parents and no ancestor. Both async methods
 * return already completed tasks, so awaiting them never waits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Hierarchy;
using LorleRix.DomainEntity;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.Data.Initializer
{
    /// <summary>
    /// Empty implementation of <see cref="IAncestorCoreDataObjectCollection"/> for objects with no ancestors.
    /// </summary>
    internal class EmptyAncestorCoreDataObjectCollection : IAncestorCoreDataObjectCollection
    {
        /// <inheritdoc />
        public bool HasAncestors => false;

        /// <inheritdoc />
        public ICoreDataObject DirectAncestor => null;

        /// <inheritdoc />
        public Task<IEnumerable<ICoreHierarchicalParent>> GetDirectAncestorParentsAsync(string hierarchyId)
        {
            // The hierarchy ID is ignored; an empty sequence rather than null lets callers
            // enumerate the result without a null check.
            return Task.FromResult(Enumerable.Empty<ICoreHierarchicalParent>());
        }

        /// <inheritdoc />
        public Task<ICoreDataObject> GetAncestorAsync(string hierarchyId, ObjectTypeName ancestorObjectTypeName)
        {
            // The result is null for any hierarchy ID and type name, so callers must treat null as
            // "no such ancestor".
            return Task.FromResult<ICoreDataObject>(null);
        }
    }
}

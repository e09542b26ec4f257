/*
 * Resolves ancestor data objects for a data object through one known direct ancestor, using that
 * ancestor's hierarchies to find parents of a requested object type. Parent lists are read from
 * the direct ancestor's hierarchy and kept per hierarchy id. A parent object is then loaded
 * through the repository and kept per hierarchy id and type name, so repeated lookups skip the
 * hierarchy and repository calls. Load failures are logged and turned into empty results or null
 * instead of being thrown.
 */
namespace DorvaLin.Core.Framework.Data.Initializer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using VelreRa.Collection;
    using VelreRa.Logging;

    using Data.Hierarchy;

    using LorleRix.DomainEntity;

    internal class AncestorCoreDataObjectCollection : IAncestorCoreDataObjectCollection
    {
        private static readonly ILogger Logger = LogManager.Get<AncestorCoreDataObjectCollection>();

        private readonly IDataObjectRepository _dataObjectRepository;
        /// <summary>
        /// Parent lists keyed by hierarchy id with the default, case-sensitive string comparison;
        /// an entry may be an empty array.
        /// </summary>
        private readonly IDictionary<string, ICoreHierarchicalParent[]> _directAncestorParents = new Dictionary<string, ICoreHierarchicalParent[]>();
        /// <summary>
        /// Loaded parent objects keyed first by hierarchy id, compared case-insensitively, then by
        /// object type name.
        /// </summary>
        private readonly TwoLevelKeyDictionary<string, ObjectTypeName, ICoreDataObject> _directAncestorParentCoreDataObjects = new TwoLevelKeyDictionary<string, ObjectTypeName, ICoreDataObject>(StringComparer.OrdinalIgnoreCase);

        public AncestorCoreDataObjectCollection(IDataObjectRepository dataObjectRepository, ICoreDataObject directAncestorCoreDataObject)
        {
            this._dataObjectRepository = dataObjectRepository;
            this.DirectAncestor = directAncestorCoreDataObject;
        }

        /// <summary>
        /// Always true, because this collection is built from an existing direct ancestor.
        /// </summary>
        public bool HasAncestors => true;

        public ICoreDataObject DirectAncestor { get; }

        public async Task<IEnumerable<ICoreHierarchicalParent>> GetDirectAncestorParentsAsync(string hierarchyId)
        {
            if (string.IsNullOrEmpty(hierarchyId))
            {
                return Enumerable.Empty<ICoreHierarchicalParent>();
            }

            return await this.GetParentsFromDirectAncestor(hierarchyId);
        }

        public async Task<ICoreDataObject> GetAncestorAsync(string hierarchyId, ObjectTypeName ancestorObjectTypeName)
        {
            // The direct ancestor matches on type alone, so it is returned even when the hierarchy
            // id is null or empty.
            if (this.DirectAncestor.ObjectTypeName == ancestorObjectTypeName)
            {
                return this.DirectAncestor;
            }

            if (string.IsNullOrEmpty(hierarchyId))
            {
                return null;
            }

            var parents = await this.GetParentsFromDirectAncestor(hierarchyId);
            // Only the first parent of the requested type is used, so any later parents of the
            // same type are never loaded.
            var ancestorParent = parents.FirstOrDefault(parent => parent.ObjectType.Name == ancestorObjectTypeName);
            if (ancestorParent == null)
            {
                return null;
            }

            return await this.GetParentCoreDataObject(hierarchyId, ancestorParent);
        }

        private async Task<IEnumerable<ICoreHierarchicalParent>> GetParentsFromDirectAncestor(string hierarchyId)
        {
            ICoreHierarchicalParent[] solution;
            // A missing hierarchy or a failed load is stored as an empty array, so later calls for
            // that id return empty without asking the hierarchy again.
            if (!this._directAncestorParents.TryGetValue(hierarchyId, out solution))
            {
                IEnumerable<ICoreHierarchicalParent> directAncestorParents = null;
                try
                {
                    if (this.DirectAncestor.Hierarchies.TryGetHierarchy(hierarchyId, out var hierarchy))
                    {
                        var hierarchicalParents = await hierarchy.GetParentsAsync();
                        directAncestorParents = hierarchicalParents;
                    }
                }
                catch (Exception exception)
                {
                    Logger.Info("Failed loading parents of ancestor data object", exception);
                }

                solution = (directAncestorParents ?? Enumerable.Empty<ICoreHierarchicalParent>()).ToArray();
                this._directAncestorParents[hierarchyId] = solution;
            }

            return solution;
        }

        private async Task<ICoreDataObject> GetParentCoreDataObject(string hierarchyId, ICoreHierarchicalParent parent)
        {
            // Entries are keyed by type name only, so a second parent with the same type name in
            // one hierarchy would get this cached object.
            if (this._directAncestorParentCoreDataObjects.TryGetValue(hierarchyId, parent.ObjectType.Name, out var solution))
            {
                return solution;
            }

            try
            {
                solution = await this._dataObjectRepository.GetAsync(parent.ObjectType, parent.Guid);
                this._directAncestorParentCoreDataObjects.Set(hierarchyId, parent.ObjectType.Name, solution);
                return solution;
            }
            catch (Exception exception)
            {
                // Nothing is cached on failure, so the next call for this parent tries the
                // repository again.
                Logger.Info("Failed loading parent data object", exception);
                return null;
            }
        }
    }
}

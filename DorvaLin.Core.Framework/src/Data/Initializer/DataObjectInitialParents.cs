using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.Data.Initializer
{
    /// <summary>
    /// Internal implementation of an initial set of parents for an data object which is being initialized.
    /// </summary>
    internal class DataObjectInitialParents : IDataObjectInitialParents
    {
        /// <summary>
        /// Containas the parents per hierarchy id. The key is the hierarchy ID, the value is the parent's
        /// corresponding core data object.
        /// </summary>
        private readonly IDictionary<string, ICoreDataObject> _parents = new Dictionary<string, ICoreDataObject>(StringComparer.OrdinalIgnoreCase);

        /// <inheritdoc />
        public IEnumerable<string> HierarchyIdsWithParents => _parents.Keys;

        /// <summary>
        /// Constructor dealing with a possible given base initial parents object or instantiating as new.
        /// </summary>
        /// <param name="baseInitialParents"></param>
        public DataObjectInitialParents(IDataObjectInitialParents baseInitialParents = null)
        {
            if (baseInitialParents != null)
            {
                foreach (var hierarchyId in baseInitialParents.HierarchyIdsWithParents)
                {
                    // Copying through SetParent applies the same rules as later changes: a null
                    // parent from the base set is skipped. Entries are copied one by one, so later
                    // changes here do not alter the base set.
                    SetParent(hierarchyId, baseInitialParents.GetParent(hierarchyId));
                }
            }
        }

        /// <inheritdoc />
        public ICoreDataObject GetParent(string hierarchyId)
        {
            ICoreDataObject parent;
            // A hierarchy ID that has no parent gives null instead of throwing. Keys are compared
            // ignoring case, so "Account" and "ACCOUNT" find the same parent.
            return _parents.TryGetValue(hierarchyId, out parent) ? parent : null;
        }

        /// <inheritdoc />
        public void SetParent(string hierarchyId, ICoreDataObject parentCoreDataObject)
        {
            if (parentCoreDataObject == null)
            {
                // Setting a null parent removes the entry, so HierarchyIdsWithParents lists only
                // hierarchy IDs that have a real parent.
                _parents.Remove(hierarchyId);
                return;
            }
            // The indexer overwrites any parent already stored for this hierarchy ID, so each ID
            // holds at most one parent.
            _parents[hierarchyId] = parentCoreDataObject;
        }
    }
}

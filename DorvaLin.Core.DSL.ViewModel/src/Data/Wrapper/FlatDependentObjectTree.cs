/*
 * Wraps a dependent object collection without any hierarchy. Adds and removes go straight to the
 * wrapped collection, and Dispose has nothing to release.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
    public class FlatDependentObjectTree : IDependentObjectTree
    {
        private readonly ICoreDependentObjects _dependentObjects;

        public FlatDependentObjectTree(ICoreDependentObjects dependentObjects)
        {
            _dependentObjects = dependentObjects;
        }

        /// <summary>
        /// Changes made here are made to the collection passed to the constructor, so anything else
        /// holding that collection sees them.
        /// </summary>
        public void AddDependentObject(IDependentCoreDataObject dependentCoreDataObject)
        {
            _dependentObjects?.Add(dependentCoreDataObject);
        }

        public void RemoveDependentObject(IDependentCoreDataObject dependentCoreDataObject)
        {
            _dependentObjects.Remove(dependentCoreDataObject);
        }

        public void Dispose()
        {
            // Not required
        }
    }
}

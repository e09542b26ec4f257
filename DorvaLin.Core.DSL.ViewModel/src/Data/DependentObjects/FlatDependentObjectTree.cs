/*
 * Presents a dependent object collection as a tree with no hierarchy, passing adds and removes
 * straight to it. It holds nothing to release, so disposing does nothing.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
	public class FlatDependentObjectTree : IDependentObjectTree
	{
		private readonly ICoreDependentObjects _dependentObjects;

		public FlatDependentObjectTree(ICoreDependentObjects dependentObjects)
		{
			_dependentObjects = dependentObjects;
		}

		public void Add(IDependentCoreDataObject dependentCoreDataObject)
		{
			// With a null collection, Add does nothing.
			_dependentObjects?.Add(dependentCoreDataObject);
		}

		public void Remove(IDependentCoreDataObject dependentCoreDataObject)
		{
			_dependentObjects.Remove(dependentCoreDataObject);
		}

		public void Dispose()
		{
		}
	}
}

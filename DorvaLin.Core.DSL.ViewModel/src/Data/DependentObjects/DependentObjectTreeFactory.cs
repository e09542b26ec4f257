/*
 * Builds the tree for one type of child objects under a parent data object. Opportunity position
 * collections go to the injected helper for a structured tree, and any other collection found is
 * wrapped flat.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
	public class DependentObjectTreeFactory : IDependentObjectTreeFactory
	{
		private readonly IOpportunityPositionHelper _opportunityPositionHelper;

		public DependentObjectTreeFactory(IOpportunityPositionHelper opportunityPositionHelper)
		{
			_opportunityPositionHelper = opportunityPositionHelper;
		}

		public async Task<IDependentObjectTree> CreateDependentObjectTreeAsync(ICoreDataObject parentCoreDataObject, ObjectType dependentObjectType)
		{
			if (parentCoreDataObject.DependentObjects.TryGetDependentObjectCollection(dependentObjectType, out var dependentObjects))
			{
				if (ObjectTypeNames.OpportunityPosition == dependentObjects.ObjectType.Name)
				{
					return await _opportunityPositionHelper.CreatePositionTreeAsync(dependentObjects);
				}

				return new FlatDependentObjectTree(dependentObjects);
			}
			// The result is null, not an empty tree, when the parent holds no collection of the
			// requested type, so callers must check for it.
			return null;
		}
	}
}

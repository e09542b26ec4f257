/*
 * Builds the tree wrapper for one kind of dependent object under a parent record. It first looks
 * up the parent's dependent object collection for the requested type. Opportunity positions go to
 * the position helper, which builds its tree asynchronously. Every other type gets a flat wrapper
 * over the same collection.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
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
            // Returns null rather than throwing when the parent holds no collection of this type,
            // so callers must check the result.
            if (!parentCoreDataObject.DependentObjects.TryGetDependentObjectCollection(dependentObjectType, out ICoreDependentObjects dependentObjects))
            {
                return null;
            }

            // The choice uses the name of the found collection's own object type, not the
            // dependentObjectType argument.
            if (ObjectTypeNames.OpportunityPosition == dependentObjects.ObjectType.Name)
            {
                return await _opportunityPositionHelper.CreatePositionTreeAsync(dependentObjects);
            }

            return new FlatDependentObjectTree(dependentObjects);
        }
    }
}

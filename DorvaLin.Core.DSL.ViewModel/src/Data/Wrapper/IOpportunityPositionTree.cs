/*
 * Hierarchical tree of position items that can add positions from a product, create empty
 * positions and recompute the total price.
 */
#pragma warning disable CS1591

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
    public interface IOpportunityPositionTree : IHierarchicalDependentObjectTree<PositionTreeItem>
    {
        /// <summary>
        /// The new position is passed to the callback rather than returned; quantity defaults to 1.
        /// </summary>
        void AddPositionItemFromProduct(Framework.Data.ICoreDataObject productCoreDataObject, System.Action<Framework.Data.IDependentCoreDataObject> positionAddedCallback, decimal quantity = 1);
        Framework.Data.IDependentCoreDataObject CreateNewPositionCoreDataObject();
        void RecalculateTotalPrice();
    }
}

using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    /// <summary>
    /// The positions of an opportunity, arranged in groups; new positions are added to the tree.
    /// </summary>
    public interface IOpportunityPositionTree : IPositionTree
    {
        void Add(IDependentCoreDataObject dependentCoreDataObject);
    }
}

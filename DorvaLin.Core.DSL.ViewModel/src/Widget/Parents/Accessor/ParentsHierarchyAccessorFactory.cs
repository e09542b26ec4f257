/*
 * Hands every request to ParentsProjectManagementHierarchyAccessor.Create with the same arguments,
 * so this factory never builds a ParentsFullHierarchyAccessor directly.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search;
using DorvaLin.Core.Framework.Data.Hierarchy;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor
{
    public class ParentsHierarchyAccessorFactory : IParentsHierarchyAccessorFactory
    {
        public IParentsHierarchyAccessor CreateAccessor(ICoreHierarchy hierarchy, bool editing, ParentSearchGetQueryDelegate getSearchQueryDelegate)
        {
            return ParentsProjectManagementHierarchyAccessor.Create(hierarchy, editing, getSearchQueryDelegate);
        }
    }
}

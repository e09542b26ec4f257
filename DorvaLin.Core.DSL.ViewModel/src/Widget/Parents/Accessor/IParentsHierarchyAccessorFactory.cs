/*
 * Declares a factory building a parents hierarchy accessor from a hierarchy, an editing flag and a
 * delegate supplying search queries.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search;
using DorvaLin.Core.Framework.Data.Hierarchy;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor
{
    public interface IParentsHierarchyAccessorFactory
    {
        IParentsHierarchyAccessor CreateAccessor(ICoreHierarchy hierarchy, bool editing,
            ParentSearchGetQueryDelegate getSearchQueryDelegate);
    }
}

/*
 * Declares a delegate returning the search query for one hierarchical parent definition.
 */
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search
{
    public delegate Query ParentSearchGetQueryDelegate(ICoreHierarchicalParentDefinition parentDefinition);
}

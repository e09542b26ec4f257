/*
 * Pairs one parent definition slot with the parent that fills it. An empty slot keeps its
 * definition but has a null Parent, which the accessor's remove step and the row view models treat
 * as nothing to remove or show.
 */
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor
{
    public class ParentsHierarchyItem
    {
        public ICoreHierarchicalParentDefinition ParentDefinition { get; private set; }
        public ICoreHierarchicalParent Parent { get; private set; }

        /// <summary>
        /// Takes the definition from the parent itself, so a filled item's slot always matches its
        /// parent.
        /// </summary>
        public static ParentsHierarchyItem CreateExistingItem(ICoreHierarchicalParent parent)
        {
            return new ParentsHierarchyItem
            {
                ParentDefinition = parent.Definition,
                Parent = parent
            };
        }

        public static ParentsHierarchyItem CreateEmptyItem(ICoreHierarchicalParentDefinition parentDefinition)
        {
            return new ParentsHierarchyItem
            {
                ParentDefinition = parentDefinition,
                Parent = null
            };
        }
    }
}

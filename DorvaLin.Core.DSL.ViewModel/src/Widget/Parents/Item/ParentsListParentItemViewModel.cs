/*
 * Shared base for rows showing a filled parent slot. Caption and description come straight from
 * the item's parent.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data.Hierarchy;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Item
{
    public abstract class ParentsListParentItemViewModel : ParentsListItemViewModel
    {
        public ICoreHierarchicalParent Parent => HierarchyItem.Parent;

        /// <summary>
        /// Assumes a filled item. For an item built by CreateEmptyItem, Parent is null, and reading
        /// Caption or Description throws.
        /// </summary>
        public override string Caption => Parent.Caption;
        public override string Description => Parent.Description;

        protected ParentsListParentItemViewModel(ParentsHierarchyItem hierarchyItem, ICrossImage icon, int indentLevel) :
            base(hierarchyItem, icon, indentLevel)
        {
        }
    }
}

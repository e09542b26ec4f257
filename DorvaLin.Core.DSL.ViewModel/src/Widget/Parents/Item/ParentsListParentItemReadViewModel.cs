/*
 * Read-mode row for a filled parent slot. It navigates forward and, unlike the edit row, sets up
 * no remove command.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Item
{
    public class ParentsListParentItemReadViewModel : ParentsListParentItemViewModel
    {
        public override bool NavigatesForward => true;

        public ParentsListParentItemReadViewModel(ParentsHierarchyItem hierarchyItem, ICrossImage icon, int indentLevel) :
            base(hierarchyItem, icon, indentLevel)
        {
        }
    }
}

/*
 * A parents-list row with a fixed caption given at construction. It never navigates forward; the
 * base row supplies its icon and indentation.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Item
{
    public class ParentsListEmptyItemViewModel : ParentsListItemViewModel
    {
        #region HierarchyItem

        public override string Caption { get; }

        /// <summary>
        /// Fixed at false, so choosing this row never leads to forward navigation.
        /// </summary>
        public override bool NavigatesForward => false;
        #endregion

        #region Construction

        public ParentsListEmptyItemViewModel(ParentsHierarchyItem hierarchyItem, string caption, ICrossImage icon, int indentLevel) 
            : base(hierarchyItem, icon, indentLevel)
        {
            Caption = caption;
        }
        #endregion
    }
}

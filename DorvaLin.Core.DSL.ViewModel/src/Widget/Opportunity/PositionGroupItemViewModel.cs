/*
 * Adds a fixed inner side padding to the indent of a grouped item in an opportunity's position
 * tree, and otherwise keeps all of its base item's behaviour.
 */
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using BaseResource = DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
    public sealed class PositionGroupItemViewModel : PositionBaseItemViewModel
    {
        #region Properties

        public override int AdditionalIndentWidth => (int)BaseResource.Dimensions.OpportunityPositionInnerItemSidePadding;

        #endregion

        #region Constructors

        /// <summary>
        /// Adds no setup of its own, so both arguments go straight to the base constructor.
        /// </summary>
        public PositionGroupItemViewModel(IPositionHelper positionHelper, IPositionTreeItem positionTreeItem) : base(positionHelper, positionTreeItem)
        {
        }

        #endregion
    }
}

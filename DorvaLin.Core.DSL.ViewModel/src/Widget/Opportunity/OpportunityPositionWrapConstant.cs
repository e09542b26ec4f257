/*
 * Holds a fixed, ordered array of three wrap classes, going from four columns to two to one.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
    public static class OpportunityPositionWrapConstant
    {
        public static readonly OpportunityPositionWrapClass[] WrapClasses =
        {
            OpportunityPositionWrapClass.FourColumns,
            OpportunityPositionWrapClass.TwoColumns,
            OpportunityPositionWrapClass.OneColumn
        };
    }
}

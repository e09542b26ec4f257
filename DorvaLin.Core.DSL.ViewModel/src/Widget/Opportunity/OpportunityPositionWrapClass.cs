/*
 * Defines wrap classes whose values equal the column counts four, two and one.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
    public enum OpportunityPositionWrapClass
    {
        FourColumns = 4,
        TwoColumns = 2,
        OneColumn = 1
    }
}

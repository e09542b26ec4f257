/*
 * Chart shapes for grouped values, where BAR is the zero default.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Chart
{
    public enum GroupedValuesChartType
    {
        BAR,
        PIE,
        PIE_DONUT,
        FUNNEL,
    }
}

/*
 * Grouped value chart styles: bar, pie, donut pie or funnel.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Chart
{
    public enum GroupedValueChartType
    {
        BAR,
        PIE,
        PIE_DONUT,
        FUNNEL
    }
}

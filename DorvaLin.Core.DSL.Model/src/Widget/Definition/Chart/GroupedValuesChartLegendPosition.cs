/*
 * Legend placement for grouped-value charts, where TOP is the zero default.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Chart
{
    public enum GroupedValuesChartLegendPosition
    {
        TOP,
        LEFT,
        RIGHT,
        BOTTOM,
    }
}

/*
 * Legend placement options for a grouped value chart, one per side.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Chart
{
    public enum GroupedValueChartLegendPosition
    {
        TOP,
        LEFT,
        RIGHT,
        BOTTOM
    }
}

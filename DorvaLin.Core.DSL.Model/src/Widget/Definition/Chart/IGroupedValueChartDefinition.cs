/*
 * Chart contract that adds a chart style, a legend toggle with its position, and an input field
 * property to the IChartDefinition members.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Chart
{
    public interface IGroupedValueChartDefinition : IChartDefinition
    {
        GroupedValueChartType ChartType { get; set; }
        bool ShowLegend { get; set; }
        GroupedValueChartLegendPosition ChartLegendPosition { get; set; }
        FieldProperty InputField { get; set; }
    }
}

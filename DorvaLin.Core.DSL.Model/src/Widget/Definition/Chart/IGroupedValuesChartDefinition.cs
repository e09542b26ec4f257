using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Chart
{
    /// <summary>
    /// A chart of values grouped from DataSource. Aggregation turns InputField into a value per
    /// group; if InputField is null, only the number of groups is calculated.
    /// </summary>
    public interface IGroupedValuesChartDefinition : IWidgetDefinition,
        IAutoHidingDefinition,
        ICaptionedItemDefinition
    {
        GroupedValuesChartType ChartType { get; set; }

        /// <summary>
        /// The <code>FieldProperty</code> that is used to build the values (e.g. for "count").
        /// Leave <code>null</code> to calculate only the number of groups.
        /// </summary>
        FieldProperty InputField { get; set; }

        /// <summary>
        /// Applied to the InputField values when they are aggregated.
        /// </summary>
        AggregationFunction Aggregation { get; set; }

        /// <summary>
        /// The <code>FieldProperty</code> that is used to x axis (values or counts) aggregated.
        /// </summary>
        FieldProperty AggregatedBy { get; set; }

        GroupedValueProperty DataSource { get; set; }

        bool ShowLegend { get; set; }

        bool ShowDataLabel { get; set; }

        GroupedValuesChartLegendPosition ChartLegendPosition { get; set; }
    }
}

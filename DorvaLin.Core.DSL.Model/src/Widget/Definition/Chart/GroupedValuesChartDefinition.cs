/*
 * Configures a chart of grouped values. It sets which field feeds the chart, how values are
 * aggregated and by which field, and where the data comes from. It also sets how the legend, data
 * labels, caption and auto-hiding behave. Each property is tagged with its key in the widget
 * definition.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Chart
{
    [WidgetDefinitionFullName("smartdesign.base.GroupedValuesChart")]
    public class GroupedValuesChartDefinition : WidgetDefinition, IGroupedValuesChartDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "chartType")]
        public GroupedValuesChartType ChartType { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "inputField")]
        public FieldProperty InputField { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "aggregation")]
        public AggregationFunction Aggregation { get; set; }

        /// <summary>
        /// A second FieldProperty beside InputField, under its own key. The field being aggregated
        /// and the field it is aggregated by are therefore set separately.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "aggregatedBy")]
        public FieldProperty AggregatedBy { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "dataSource")]
        public GroupedValueProperty DataSource { get; set; }

        /// <summary>
        /// ShowLegend and ShowDataLabel are plain bools, so a definition that omits them leaves
        /// both false.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "showLegend")]
        public bool ShowLegend { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "showDataLabel")]
        public bool ShowDataLabel { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "chartLegendPosition")]
        public GroupedValuesChartLegendPosition ChartLegendPosition { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "autoHide")]
        public AutoHideMode AutoHide { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

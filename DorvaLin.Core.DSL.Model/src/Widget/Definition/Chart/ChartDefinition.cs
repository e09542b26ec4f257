/*
 * Declares chart widget definitions. An abstract base holds a translated caption and a mass-data
 * source, and a grouped-value chart adds chart type, legend visibility, legend position and an
 * input field. Each property carries the lower-camel definition name given in its
 * WidgetDefinitionProperty attribute.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Chart
{
    public interface IChartDefinition : IWidgetDefinition, ICaptionedItemDefinition, IMassDataViewerDefinition
    {
    }

    /// <summary>
    /// The base is abstract yet tagged with its own full name, "smartdesign.base.Chart", while the
    /// concrete grouped-value chart carries "smartdesign.base.GroupedValuesChart".
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.base.Chart")]
    public abstract class ChartDefinition : WidgetDefinition, IChartDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "datasource")]
        public MassDataContextItemProperty DataSource { get; set; }
    }

    /// <summary>
    /// Exposes the grouped-value chart settings with setters, so code working through the interface
    /// can change them as well as read them.
    /// </summary>
    public interface IGroupedValueChartDefinition : IChartDefinition
    {
        GroupedValueChartType ChartType { get; set; }
        bool ShowLegend { get; set; }
        GroupedValueChartLegendPosition ChartLegendPosition { get; set; }
        FieldProperty InputField { get; set; }
    }

    [WidgetDefinitionFullName("smartdesign.base.GroupedValuesChart")]
    public class GroupedValueChartDefinition : ChartDefinition, IGroupedValueChartDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "chartType")]
        public GroupedValueChartType ChartType { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "showLegend")]
        public bool ShowLegend { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "chartLegendPosition")]
        public GroupedValueChartLegendPosition ChartLegendPosition { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "inputField")]
        public FieldProperty InputField { get; set; }
    }
}

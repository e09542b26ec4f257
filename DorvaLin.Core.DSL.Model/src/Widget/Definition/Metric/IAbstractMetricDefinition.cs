/*
 * Base for metric widgets: a captioned widget with a color wrapped in ScriptableProperty, which
 * the field, plain and scripted metrics extend.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Metric
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IAbstractMetricDefinition : IWidgetDefinition, ICaptionedItemDefinition
    {
        ScriptableProperty<ColorProperty> Color { get; set; }
    }
}

/*
 * Defines a metric that takes its value from a referenced field, with an optional scriptable unit
 * text.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Metric
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IFieldMetricDefinition : IAbstractMetricDefinition
    {
        FieldProperty Ref { get; set; }
        ScriptableProperty<string> CustomUnit { get; set; }
    }
}

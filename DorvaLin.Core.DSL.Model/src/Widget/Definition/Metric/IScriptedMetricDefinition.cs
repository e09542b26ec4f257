/*
 * Defines a metric whose displayed value is a scriptable string rather than a data source.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Metric
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IScriptedMetricDefinition : IAbstractMetricDefinition
    {
        ScriptableProperty<string> Value { get; set; }
    }
}

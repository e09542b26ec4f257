/*
 * Describes a standard email field that inherits the field and auto-hiding settings and adds a
 * color wrapped in ScriptableProperty.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IStandardEmailFieldWidgetDefinition : IAbstractFieldDefinition, IAutoHidingDefinition
    {        
        ScriptableProperty<ColorProperty> Color { get; set; }
    }
}

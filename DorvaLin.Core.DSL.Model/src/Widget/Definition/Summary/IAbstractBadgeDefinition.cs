/*
 * Base for badge widgets: an auto-hiding widget with a color wrapped in ScriptableProperty.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IAbstractBadgeDefinition : IWidgetDefinition, IAutoHidingDefinition
    {
        ScriptableProperty<ColorProperty> Color { get; set; }
    }
}

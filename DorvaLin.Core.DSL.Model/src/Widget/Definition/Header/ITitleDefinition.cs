/*
 * Defines an aligned title widget that holds both a scriptable string caption and a
 * CaptionProvider widget reference.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Header
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface ITitleDefinition : IWidgetDefinition, IAlignedItemDefinition
    {
        ScriptableProperty<string> Caption { get; set; }
        WidgetProperty CaptionProvider { get; set; }
    }
}

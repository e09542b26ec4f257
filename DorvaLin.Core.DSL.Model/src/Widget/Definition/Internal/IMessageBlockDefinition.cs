/*
 * Defines a message block widget whose level, title and message are each wrapped in
 * ScriptableProperty. A plain bool controls whether an icon is shown.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IMessageBlockDefinition : IWidgetDefinition
    {
        ScriptableProperty<MessageBlockLevel> Level { get; set; }
        ScriptableProperty<string> Title { get; set; }
        ScriptableProperty<string> Message { get; set; }
        bool ShowIcon { get; set; }
    }
}

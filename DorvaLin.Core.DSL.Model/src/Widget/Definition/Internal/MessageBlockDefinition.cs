/*
 * Describes a message block whose level, title and message are scriptable properties, with a plain
 * bool deciding whether an icon is shown.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal
{
    [WidgetDefinitionFullName("smartdesign.base.MessageBlock")]
    public class MessageBlockDefinition : WidgetDefinition, IMessageBlockDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "level")]
        public ScriptableProperty<MessageBlockLevel> Level { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "title")]
        public ScriptableProperty<string> Title { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "message")]
        public ScriptableProperty<string> Message { get; set; }

        /// <summary>
        /// Not scriptable, unlike the three properties above; it reads false until set.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "showIcon")]
        public bool ShowIcon { get; set; }
    }
}

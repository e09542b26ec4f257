/*
 * Defines a captioned field group widget with a switch for showing its fields' captions and a list
 * of actions.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.FieldGroup
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IFieldGroupDefinition : IWidgetDefinition, ICaptionedItemDefinition
    {
        bool ShowFieldCaptions { get; set; }
        IList<ActionProperty> Actions { get; set; }
    }
}

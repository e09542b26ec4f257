/*
 * Defines a captioned container widget that takes its child handling from IContainerDefinition and
 * adds its own list of actions.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Group
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IGroupDefinition : IContainerDefinition, ICaptionedItemDefinition
    {
        IList<ActionProperty> Actions { get; set; }
    }
}

/*
 * Defines a captioned smart search widget whose only setting of its own is a list of object types.
 * The interface converter handles its JSON reading and writing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface ISmartSearchFieldDefinition : IWidgetDefinition, ICaptionedItemDefinition
    {
        IList<ObjectTypeProperty> RelevantObjectTypes { get; set; }
    }
}

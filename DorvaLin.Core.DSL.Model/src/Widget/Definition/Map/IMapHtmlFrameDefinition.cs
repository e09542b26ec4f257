/*
 * Defines an HTML frame that also builds its address from a URL template and carries a MapMode
 * from the list namespace.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Map
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IMapHtmlFrameDefinition : IHtmlFrameDefinition, IUrlTemplateComponentDefinition
    {
        MapMode MapMode { get; set; }
    }
}

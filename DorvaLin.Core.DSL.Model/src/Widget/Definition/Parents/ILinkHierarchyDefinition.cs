/*
 * Defines a captioned link hierarchy widget with an edit flag and a plain string naming its link
 * attribute.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Parents
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface ILinkHierarchyDefinition : IWidgetDefinition, ICaptionedItemDefinition
    {
        bool Editable { get; set; }
        string LinkAttribute { get; set; }        
    }
}

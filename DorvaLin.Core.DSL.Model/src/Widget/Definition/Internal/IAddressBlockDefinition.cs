/*
 * Defines an address block with a nullable field index. It extends only ICaptionedItemDefinition,
 * not IWidgetDefinition.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IAddressBlockDefinition : ICaptionedItemDefinition
    {
        int? FieldIndex { get; set; }
    }
}

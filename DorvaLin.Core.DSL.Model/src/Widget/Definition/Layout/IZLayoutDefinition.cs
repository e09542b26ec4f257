/*
 * Defines a container layout with a minimum column width in integers and a flag that fixes its
 * columns.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Layout
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IZLayoutDefinition : IContainerDefinition, ILayoutDefinition
    {
        int MinimumColumnWidth { get; set; }
        bool FixedColumns { get; set; }
    }
}

/*
 * Defines an auto-hiding layout column with an integer ratio and minimum width. Its maximum width
 * is nullable, where null means no maximum is set.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Layout
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface ILayoutColumnDefinition : IContainerDefinition, IAutoHidingDefinition
    {
        int Ratio { get; set; }
        int MinWidth { get; set; }
        int? MaxWidth { get; set; }
    }
}

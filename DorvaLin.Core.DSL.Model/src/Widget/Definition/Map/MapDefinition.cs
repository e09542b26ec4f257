using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Map
{
    /// <summary>
    /// A map with the contacts of a list.
    /// </summary>
    public interface IMapDefinition : IWidgetDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.map.Map")]
    public class MapDefinition : WidgetDefinition, IMapDefinition
    {
    }
}

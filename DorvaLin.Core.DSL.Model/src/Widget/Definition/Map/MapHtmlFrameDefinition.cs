/*
 * Adds a map mode to the HTML frame definition under the widget name
 * "smartdesign.base.MapHtmlFrame", using the same MapMode type as the map views list.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Map
{
    [WidgetDefinitionFullName("smartdesign.base.MapHtmlFrame")]
    public class MapHtmlFrameDefinition : HtmlFrameDefinition, IMapHtmlFrameDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "mapMode")]
        public MapMode MapMode { get; set; }
    }
}

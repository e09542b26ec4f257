/*
 * Extends ViewsListDefinition with a map mode under the widget name
 * "smartdesign.base.MapViewsList"; the object type views and the caption come from the base class.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [WidgetDefinitionFullName("smartdesign.base.MapViewsList")]
    public class MapViewsListDefinition : ViewsListDefinition, IMapViewsListDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "mapMode")]
        public MapMode MapMode { get; set; }
    }
}

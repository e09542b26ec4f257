/*
 * Describes the views list widget, whose object type views and caption map to the definition keys
 * named in the attributes. MapViewsListDefinition derives from it and inherits both.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [WidgetDefinitionFullName("smartdesign.base.ViewsList")]
    public class ViewsListDefinition : ListBaseDefinition, IViewsListDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "objectTypeViews")]
        public ObjectTypeProperty ObjectTypeViews { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

/*
 * Describes the field badge. In place of BadgeDefinition's scriptable label it has a field
 * reference (a FieldProperty under "ref"), with the same scriptable colour and auto-hide mode.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
    [WidgetDefinitionFullName("smartdesign.base.FieldBadge")]
    public class FieldBadgeDefinition : WidgetDefinition, IFieldBadgeDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "ref")]
        public FieldProperty Ref { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "color")]
        public ScriptableProperty<ColorProperty> Color { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "autoHide")]
        public AutoHideMode AutoHide { get; set; }
    }
}

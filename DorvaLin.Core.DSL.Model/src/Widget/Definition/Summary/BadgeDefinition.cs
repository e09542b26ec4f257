/*
 * Describes the badge widget: a label and a colour, each either a fixed value or a script, and an
 * auto-hide mode, bound to the definition keys named in the attributes.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
    [WidgetDefinitionFullName("smartdesign.base.Badge")]
    public class BadgeDefinition : WidgetDefinition, IBadgeDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "label")]
        public ScriptableProperty<string> Label { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "color")]
        public ScriptableProperty<ColorProperty> Color { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "autoHide")]
        public AutoHideMode AutoHide { get; set; }
    }
}

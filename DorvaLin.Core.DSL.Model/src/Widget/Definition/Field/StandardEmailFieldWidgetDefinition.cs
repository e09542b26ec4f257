/*
 * Describes the standard e-mail field with colour, caption, icon and auto-hide settings. It
 * derives from WidgetDefinition, not FieldWidgetDefinition, so it has no Ref or Suggestions.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [WidgetDefinitionFullName("smartdesign.base.StandardEmailFieldWidget")]
    public class StandardEmailFieldWidgetDefinition : WidgetDefinition, IStandardEmailFieldWidgetDefinition
    {
        /// <summary>
        /// A scriptable colour, the same type as in FieldWidgetDefinition.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "color")]
        public ScriptableProperty<ColorProperty> Color { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "showCaption")]
        public bool ShowCaption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public FieldIconProperty Icon { get; set; }

        /// <summary>
        /// Shares the definition name "icon" with Icon, as the string form beside the
        /// FieldIconProperty.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public string IconName { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "autoHide")]
        public AutoHideMode AutoHide { get; set; }
    }
}

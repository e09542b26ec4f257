/*
 * Describes a standard phone field widget as plain settable properties. The class attribute ties
 * it to its full widget name, and each property attribute ties a property to a key of the
 * definition. No logic runs here. Unset values keep C# defaults: null references, false, and the
 * enum member with value 0.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [WidgetDefinitionFullName("smartdesign.base.StandardPhoneFieldWidget")]
    public class StandardPhoneFieldWidgetDefinition : WidgetDefinition, IStandardPhoneFieldWidgetDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "kind")]
        public StandardPhoneFieldKind Kind { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "color")]
        public ScriptableProperty<ColorProperty> Color { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "showCaption")]
        public bool ShowCaption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public FieldIconProperty Icon { get; set; }

        /// <summary>
        /// Shares the "icon" key with Icon above, but is typed as a plain string instead of a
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

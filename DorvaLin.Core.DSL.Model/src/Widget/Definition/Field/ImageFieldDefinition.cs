/*
 * Describes an image field with an optional height in pixels and the usual caption, icon and
 * auto-hide settings. Unlike FieldWidgetDefinition, it has no Ref.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [WidgetDefinitionFullName("smartdesign.base.ImageField")]
    public class ImageFieldDefinition : WidgetDefinition, IImageFieldDefinition
    {
        /// <summary>
        /// Nullable, so null stands for no height given and stays distinct from an explicit 0.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "heightInPixels")]
        public int? HeightInPixels { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "showCaption")]
        public bool ShowCaption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public FieldIconProperty Icon { get; set; }

        /// <summary>
        /// Tagged "icon" like Icon, as in the other field definitions.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public string IconName { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "autoHide")]
        public AutoHideMode AutoHide { get; set; }
    }
}

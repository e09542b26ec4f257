/*
 * Describes a tag selector widget with a caption, a separate caption for its popover, and the tag
 * source as a plain string, each tied by attribute to its definition key.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [WidgetDefinitionFullName("smartdesign.base.TagSelectorWidget")]
    public class TagSelectorWidgetDefinition : WidgetDefinition, ITagSelectorWidgetDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "popoverCaption")]
        public TranslationProperty PopoverCaption { get; set; }

        /// <summary>
        /// Kept as an untyped string; nothing in this class checks its form.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "tagSource")]
        public string TagSource { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

/*
 * Describes a title widget that may stand as a form header, with a scriptable caption, a widget
 * property named captionProvider, and an alignment.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Header
{
    [WidgetDefinitionFullName("smartdesign.base.Title")]
    public class TitleDefinition : WidgetDefinition, ITitleDefinition, IFormHeaderDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public ScriptableProperty<string> Caption { get; set; }

        /// <summary>
        /// Kept beside Caption; this class does not decide which of the two is used.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "captionProvider")]
        public WidgetProperty CaptionProvider { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "alignment")]
        public Alignment Alignment { get; set; }
    }
}

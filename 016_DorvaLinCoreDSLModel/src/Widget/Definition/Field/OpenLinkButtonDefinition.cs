using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [WidgetDefinitionFullName("smartdesign.base.OpenLinkButton")]
    public class OpenLinkButtonDefinition : WidgetDefinition, IOpenLinkButtonDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "ref")]
        public FieldProperty Ref { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "style")]
        public ButtonStyle Style { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public CommandIconProperty Icon { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

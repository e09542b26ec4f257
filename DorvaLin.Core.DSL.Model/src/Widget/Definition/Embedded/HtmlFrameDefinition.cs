/*
 * Adds no members. Caption, URL template and input fields all come from
 * UrlTemplateComponentDefinition.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    [WidgetDefinitionFullName("smartdesign.base.HtmlFrame")]
    public class HtmlFrameDefinition : UrlTemplateComponentDefinition, IHtmlFrameDefinition
    {
    }
}

/*
 * Declares a URL-template component that also implements IHtmlFrameDefinition under an internal
 * full name, with no members of its own.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    [WidgetDefinitionFullName("dorvalin.internal.LicencesView")]
    public class LicencesHtmlFrameDefinition : UrlTemplateComponentDefinition, IHtmlFrameDefinition
    {
        public LicencesHtmlFrameDefinition()
        {
        }
    }
}

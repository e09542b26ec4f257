/*
 * Declares an HtmlFrameDefinition subtype that is tagged with its own widget full name and adds no
 * members.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    [WidgetDefinitionFullName("smartdesign.base.PremiumEchoBotView")]
    public class EchobotPremiumViewDefinition : HtmlFrameDefinition
    {
    }
}

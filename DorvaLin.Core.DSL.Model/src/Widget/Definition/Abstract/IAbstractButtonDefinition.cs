/*
 * Common button contract that adds a display style and a command icon to a captioned widget with
 * visibility, enablement and read-only conditions.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    public interface IAbstractButtonDefinition : IWidgetDefinition,
        IWidgetDefinitionWithVisibility,
        IBaseWidgetDefinition,
        ICaptionedItemDefinition
    {
        ButtonStyle Style { get; set; }
        CommandIconProperty Icon { get; set; }
    }
}

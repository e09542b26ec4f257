/*
 * Adds a visibility condition to a base widget definition.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    public interface IWidgetDefinitionWithVisibility : IBaseWidgetDefinition
    {
        ConditionProperty Visibility { get; set; }
    }
}

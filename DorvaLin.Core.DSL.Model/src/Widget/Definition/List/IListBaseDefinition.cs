/*
 * Base for list widgets: adds a single entry action to the visibility-aware widget definition.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    public interface IListBaseDefinition : IWidgetDefinitionWithVisibility
    {
        ActionProperty EntryAction { get; set; }
    }
}

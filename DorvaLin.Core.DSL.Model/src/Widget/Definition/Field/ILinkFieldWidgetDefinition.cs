/*
 * Link field that adds a mass-data search filter and a scriptable mandatory flag to the field
 * widget.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    public interface ILinkFieldWidgetDefinition : IFieldWidgetDefinition
    {
        MassDataContextItemProperty SearchFilter { get; set; }

        ScriptableProperty<bool> Mandatory { get; set; }
    }
}

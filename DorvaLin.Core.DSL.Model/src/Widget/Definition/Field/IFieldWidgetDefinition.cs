/*
 * Field widget bound to one field through Ref. It adds a scriptable color and a suggestions script
 * to the field base's caption toggle, icon and auto-hide mode.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    public interface IFieldWidgetDefinition : IAbstractFieldDefinition, IAutoHidingDefinition
    {
        /// <summary>
        /// The referenced field.
        /// </summary>
        FieldProperty Ref { get; set; }

        ScriptableProperty<ColorProperty> Color { get; set; }

        ScriptProperty Suggestions { get; set; }
    }
}

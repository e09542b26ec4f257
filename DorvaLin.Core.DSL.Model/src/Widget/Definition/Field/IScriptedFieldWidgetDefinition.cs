/*
 * Field whose content comes from a scriptable string expression, with an output type and a
 * scriptable color. Unlike IFieldWidgetDefinition, it has no Ref to a bound field.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    public interface IScriptedFieldWidgetDefinition : IAbstractFieldDefinition, IAutoHidingDefinition
    {
        ScriptableProperty<string> Expression { get; set; }

        ScriptedFieldOutputType OutputType { get; set; }

        ScriptableProperty<ColorProperty> Color { get; set; }
    }
}

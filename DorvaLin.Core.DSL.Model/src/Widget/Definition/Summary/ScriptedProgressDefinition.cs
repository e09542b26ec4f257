/*
 * Describes the scripted progress widget: a height in pixels, a value that a script can supply,
 * and a scriptable colour.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
    [WidgetDefinitionFullName("smartdesign.base.ScriptedProgress")]
    public class ScriptedProgressDefinition : WidgetDefinition, IScriptedProgressDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "heightInPixels")]
        public int? HeightInPixels { get; set; }

        /// <summary>
        /// Both the height and the static value are nullable ints, so either can be left without a
        /// number.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "value")]
        public ScriptableProperty<int?> Value { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "color")]
        public ScriptableProperty<ColorProperty> Color { get; set; }
    }
}

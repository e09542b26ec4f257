/*
 * Holds a command button's settings from a widget definition: its caption, style, icon and the
 * command to run. Each setting is tagged with its definition name.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Buttons
{
    /// <summary>
    /// A button running a command; caption, icon and style fall back to the command's own.
    /// </summary>
    public interface ICommandButtonDefinition : IAbstractButtonDefinition, ICommandItemDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.base.CommandButton")]
    public class CommandButtonDefinition : WidgetDefinition, ICommandButtonDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "style")]
        public ButtonStyle Style { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public CommandIconProperty Icon { get; set; }

        /// <summary>
        /// Tagged "command". Of the four members this is the only one that names what the button
        /// runs; the other three set its look.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "command")]
        public CommandProperty Command { get; set; }
    }
}

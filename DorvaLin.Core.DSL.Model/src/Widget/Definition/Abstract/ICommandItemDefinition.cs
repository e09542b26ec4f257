/*
 * Adds a command property to a base widget definition, for items bound to a command.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    public interface ICommandItemDefinition : IBaseWidgetDefinition
    {
        CommandProperty Command { get; set; }
    }
}

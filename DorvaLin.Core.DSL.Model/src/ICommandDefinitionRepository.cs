/*
 * Looks up command definitions by command id or by a CommandProperty. Each lookup has a plain Get
 * form and a TryGet form that reports a missing definition through its bool result.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model
{
    public interface ICommandDefinitionRepository
    {
        bool CommandExists(string id);
        CommandDefinition GetCommandDefinition(string commandId);
        CommandDefinition GetCommandDefinition(CommandProperty commandProperty);
        bool TryGetCommandDefinition(string commandId, out CommandDefinition commandDefinition);
        bool TryGetCommandDefinition(CommandProperty commandProperty, out CommandDefinition commandDefinition);

        /// <summary>
        /// Internal, so only code in this assembly can replace the stored definitions. Callers
        /// elsewhere only read them.
        /// </summary>
        internal void SetDefinitions(IDictionary<string, CommandDefinition> commandDefinitions);
    }
}

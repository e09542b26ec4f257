/*
 * Holds the command definitions by id in one dictionary that SetDefinitions replaces as a whole.
 * Lookups by id return the stored definition. Lookups by command property first find the
 * definition by the property's id, then return what CreateOverriddenCommand gives for that
 * property. The Get methods throw DefinitionNotFoundException where the Try methods return false.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model
{
    /// <summary>
    /// The loaded commands by id. A command property's overrides (style, icon, label,
    /// description) are applied to a copy of the command it names.
    /// </summary>
    public class CommandDefinitionRepository : ICommandDefinitionRepository
    {
        /// <summary>
        /// Empty until SetDefinitions runs, so every lookup before then fails.
        /// </summary>
        private IDictionary<string, CommandDefinition> _commandDefinitions = new Dictionary<string, CommandDefinition>();

        public bool CommandExists(string id)
        {
            // Dictionary lookups throw on a null key, so a null id is answered with false before
            // the dictionary is asked.
            return id != null && _commandDefinitions.ContainsKey(id);
        }

        /// <exception cref="DefinitionNotFoundException">When no command has the id.</exception>
        public CommandDefinition GetCommandDefinition(string commandId)
        {
            if (!TryGetCommandDefinition(commandId, out var commandDefinition))
            {
                throw new DefinitionNotFoundException("Command", commandId);
            }

            return commandDefinition;
        }

        /// <exception cref="DefinitionNotFoundException">When no command has the property's id.</exception>
        public CommandDefinition GetCommandDefinition(CommandProperty commandProperty)
        {
            // The lookup throws before any override is applied, so an unknown id never reaches
            // CreateOverriddenCommand.
            return GetCommandDefinition(commandProperty.Id).CreateOverriddenCommand(commandProperty);
        }

        public bool TryGetCommandDefinition(string commandId, out CommandDefinition commandDefinition)
        {
            commandDefinition = null;
            // The out value is reset first, so it is null whenever false is returned, including
            // for a null id.
            return commandId != null && _commandDefinitions.TryGetValue(commandId, out commandDefinition);
        }

        public bool TryGetCommandDefinition(CommandProperty commandProperty, out CommandDefinition commandDefinition)
        {
            // The null-conditional turns a null property into a null id, which fails the lookup
            // instead of throwing.
            if (!TryGetCommandDefinition(commandProperty?.Id, out var baseDefinition))
            {
                commandDefinition = null;
                return false;
            }

            commandDefinition = baseDefinition.CreateOverriddenCommand(commandProperty);
            return true;
        }

        void ICommandDefinitionRepository.SetDefinitions(IDictionary<string, CommandDefinition> commandDefinitions)
        {
            // Passing null empties the repository instead of keeping the previous definitions.
            _commandDefinitions = commandDefinitions ?? new Dictionary<string, CommandDefinition>();
        }
    }
}

/*
 * Exception for a definition that cannot be looked up by its ID, with a fixed message text.
 */
using System;

namespace DorvaLin.Core.DSL.Model.Common
{
    public class DefinitionNotFoundException : Exception
    {
        public DefinitionNotFoundException(string id) : base($"Definition with ID \"{id}\" not found.")
        {
        }

        /// <summary>
        /// Puts the type name in front, e.g. "Command definition with ID …".
        /// </summary>
        public DefinitionNotFoundException(string definitionType, string id) : base($"{definitionType} definition with ID \"{id}\" not found.")
        {
        }
    }
}

using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Intent
{
    /// <summary>
    /// Offers two lookup styles. The GetIntentDefinition overloads throw KeyNotFoundException when
    /// nothing is found, while TryGetIntentDefinition reports this through its return value.
    /// </summary>
    public interface IIntentDefinitionRepository
    {
        bool IntentExists(string id);

        /// <summary>
        /// Retrieves the definition for a certain intent by id.
        /// </summary>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">
        /// When an intent with the given <c>intentId</c> could not be found.
        /// </exception>
        IntentDefinition GetIntentDefinition(string intentId);

        /// <summary>
        /// Retrieves the definition for a certain intent by id, as specified 
        /// by a crafty intent property object.
        /// </summary>
        /// <param name="intentProperty">
        /// A crafty property object specifying the intent.
        /// </param>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">
        /// When an intent could not be found.
        /// </exception>
        IntentDefinition GetIntentDefinition(IntentProperty intentProperty);

        /// <summary>
        /// Prefer this overload where a missing id is expected, so that the exception from
        /// GetIntentDefinition is avoided.
        /// </summary>
        bool TryGetIntentDefinition(string intentId, out IntentDefinition intentDefinition);

        /// <summary>
        /// Matches by name, not by id, so it can yield several definitions or an empty sequence.
        /// </summary>
        IEnumerable<IntentDefinition> FindIntent(string intentName);

        /// <summary>
        /// To be used internally only.
        /// </summary>
        internal void SetDefinitions(IDictionary<string, IntentDefinition> intentDefinitions);
    }
}

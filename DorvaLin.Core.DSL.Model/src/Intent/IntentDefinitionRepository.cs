using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Intent
{
    /// <summary>
    /// The loaded intents by id. An intent property's overrides (mode, type, pages to keep) are
    /// applied to a copy of the intent it names.
    /// </summary>
    public class IntentDefinitionRepository : IIntentDefinitionRepository
    {
        private IDictionary<string, IntentDefinition> _intentDefinitions = new Dictionary<string, IntentDefinition>();

        public bool IntentExists(string id)
        {
            return id != null && _intentDefinitions.ContainsKey(id);
        }

        public IntentDefinition GetIntentDefinition(string intentId)
        {
            if (!TryGetIntentDefinition(intentId, out var intentDefinition))
            {
                throw new KeyNotFoundException($"Intent definition with ID \"{intentId}\" not found.");
            }

            return intentDefinition;
        }

        public IntentDefinition GetIntentDefinition(IntentProperty intentProperty)
        {
            var intentDefinition = GetIntentDefinition(intentProperty.Id);
            return intentProperty.HasOverrides ? intentDefinition.CreateOverriddenIntent(intentProperty) : intentDefinition;
        }

        public bool TryGetIntentDefinition(string intentId, out IntentDefinition intentDefinition)
        {
            intentDefinition = null;
            return intentId != null && _intentDefinitions.TryGetValue(intentId, out intentDefinition);
        }

        /// <summary>
        /// The intents whose id ends in the given name, e.g. "ShowTable" finds
        /// "smartdesign.base.ShowTable".
        /// </summary>
        public IEnumerable<IntentDefinition> FindIntent(string intentName)
        {
            return _intentDefinitions.Values
                .Where(intent => intent.Id == intentName || intent.Id.EndsWith("." + intentName, System.StringComparison.Ordinal))
                .ToList();
        }

        void IIntentDefinitionRepository.SetDefinitions(IDictionary<string, IntentDefinition> intentDefinitions)
        {
            _intentDefinitions = intentDefinitions ?? new Dictionary<string, IntentDefinition>();
        }
    }
}

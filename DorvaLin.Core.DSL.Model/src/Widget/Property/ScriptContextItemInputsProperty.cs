/*
 * Holds script inputs keyed by context item name, each mapped to a collection of input ids built
 * by the base class helper.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    public class ScriptContextItemInputsProperty : ScriptInputsProperty
    {
        public IEnumerable<string> ContextItemNames => _contextItemIdMap.Keys;

        private readonly Dictionary<string, ScriptInputIdCollection> _contextItemIdMap =
            new Dictionary<string, ScriptInputIdCollection>();

        public ScriptContextItemInputsProperty(JObject scriptInputsJObject) : base(scriptInputsJObject)
        {
            foreach (var keyvaluepair in scriptInputsJObject)
            {
                // Each key of the JSON object becomes a context item; a value that is not an array
                // is passed to the helper as null.
                _contextItemIdMap[keyvaluepair.Key] = CreateIdCollection(keyvaluepair.Value as JArray);
            }
        }

        public bool TryGetIdsForContextItem(string contextItemName, out ScriptInputIdCollection inputIds)
        {
            // The dictionary uses the default comparer, so names must match in case.
            return _contextItemIdMap.TryGetValue(contextItemName, out inputIds);
        }
    }
}

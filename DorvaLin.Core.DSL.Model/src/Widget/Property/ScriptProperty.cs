/*
 * Builds a script description either from a JSON object, reading its source, its inputs and a
 * filtered list of imports, or directly from values that are already parsed.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// A script from the definition JSON:
    /// <code>{ "type": "script", "source": "...", "inputs": [...] or {...}, "imports": [...] }</code>
    /// </summary>
    public class ScriptProperty : AbstractProperty, IScriptProperty
    {
        public string Source { get; }

        public ScriptInputsProperty Inputs { get; }

        public IReadOnlyCollection<string> Imports { get; }

        public ScriptProperty(JObject scriptJsonObject) : base(scriptJsonObject)
        {
            Source = scriptJsonObject.Value<string>("source");
            Inputs = ScriptInputsProperty.Create(scriptJsonObject["inputs"]);
            // A missing "imports" array gives an empty array, and null or empty entries are
            // dropped, so ["a", "", null] yields ["a"].
            Imports = scriptJsonObject.Value<JArray>("imports")?
                .Select(import => import.Value<string>())
                .Where(import => !string.IsNullOrEmpty(import))
                .ToArray() ?? new string[0];
        }

        /// <summary>
        /// The base receives the source string here rather than a JSON object.
        /// </summary>
        public ScriptProperty(string source, ScriptInputsProperty inputs, IReadOnlyCollection<string> imports) : base(source)
        {
            Source = source;
            Inputs = inputs;
            Imports = imports;
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// Base of the two input forms of a script: a flat list of ids (global) or ids per context
    /// item.
    /// </summary>
    public abstract class ScriptInputsProperty : AbstractProperty
    {
        protected ScriptInputsProperty(JToken scriptInputsJson) : base(scriptInputsJson)
        {
        }

        /// <summary>
        /// Builds the ids from a JSON array of strings; null when the token is not an array.
        /// </summary>
        protected static ScriptInputIdCollection CreateIdCollection(JArray idsJArray)
        {
            if (idsJArray == null)
            {
                return null;
            }

            return new ScriptInputIdCollection(idsJArray.Select(id => id.Type == JTokenType.String ? id.Value<string>() : null));
        }

        /// <summary>
        /// Creates the inputs from their JSON: an object gives per-context-item inputs, an array
        /// global inputs, anything else none.
        /// </summary>
        public static ScriptInputsProperty Create(JToken scriptInputsJson)
        {
            switch (scriptInputsJson)
            {
                case JObject contextItemInputs:
                    return new ScriptContextItemInputsProperty(contextItemInputs);
                case JArray globalInputs:
                    return new ScriptGlobalInputsProperty(globalInputs);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The ids a script reads: field names, or markers starting with "$".
        /// </summary>
        public class ScriptInputIdCollection : IEnumerable<string>
        {
            private readonly IReadOnlyList<string> _ids;

            public ScriptInputIdCollection(IEnumerable<string> ids)
            {
                _ids = (ids ?? Enumerable.Empty<string>()).ToList();
            }

            public IEnumerator<string> GetEnumerator()
            {
                return _ids.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}

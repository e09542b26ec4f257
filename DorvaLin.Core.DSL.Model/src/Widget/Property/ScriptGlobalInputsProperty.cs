/*
 * Script inputs not tied to any context item: a single collection of ids, given directly or built
 * from a JSON array.
 */
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    public class ScriptGlobalInputsProperty : ScriptInputsProperty
    {
        public ScriptInputIdCollection Ids { get; }

        /// <summary>
        /// Here the base receives null as its value because no JSON is involved.
        /// </summary>
        public ScriptGlobalInputsProperty(ScriptInputIdCollection ids) :base(null)
        {
            Ids = ids;
        }
        public ScriptGlobalInputsProperty(JArray scriptInputsJArray) : base(scriptInputsJArray)
        {
            Ids = CreateIdCollection(scriptInputsJArray);
        }
    }
}

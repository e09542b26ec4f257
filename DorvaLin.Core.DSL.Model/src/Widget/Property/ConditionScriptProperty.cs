/*
 * Represents a condition computed by a script and exposes the same Source, Inputs and Imports as a
 * ScriptProperty. The JSON constructor parses the object through a temporary ScriptProperty,
 * copies its three values and keeps the JSON as the base value. The internal constructor copies
 * from an existing ScriptProperty and passes null to the base.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    public class ConditionScriptProperty : ConditionProperty, IScriptProperty
    {
        public string Source { get; }
        public ScriptInputsProperty Inputs { get; }
        public IReadOnlyCollection<string> Imports { get; }

        public ConditionScriptProperty(JObject scriptConditionJsonObject)
            : base(scriptConditionJsonObject)
        {
            var scriptProperty = new ScriptProperty(scriptConditionJsonObject);
            Source = scriptProperty.Source;
            Inputs = scriptProperty.Inputs;
            Imports = scriptProperty.Imports;
        }

        internal ConditionScriptProperty(ScriptProperty scriptProperty)
            : base(null)
        {
            Source = scriptProperty.Source;
            Inputs = scriptProperty.Inputs;
            Imports = scriptProperty.Imports;
        }
    }
}

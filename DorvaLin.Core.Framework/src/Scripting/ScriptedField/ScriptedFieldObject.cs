/*
 * Global ScriptedField object whose methods let scripts build currency, number and URL field
 * configurations. Each call returns a new configuration holding just the given arguments.
 */
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.ScriptedField
{
    [GlobalScriptObject("ScriptedField")]
    public class ScriptedFieldObject : ScriptObjectBase
    {
        [ScriptObjectMethod("currency")]
        public ScriptedCurrencyFieldConfiguration Currency(double amount, string currency = null)
        {
            return new ScriptedCurrencyFieldConfiguration(amount, currency);
        }

        [ScriptObjectMethod("number")]
        public ScriptedNumberFieldConfiguration Number(double value, int? numberOfDecimalPlaces = null)
        {
            return new ScriptedNumberFieldConfiguration(value, numberOfDecimalPlaces);
        }

        [ScriptObjectMethod("url")]
        public ScriptedUrlFieldConfiguration Url(string url, string displayName = null)
        {
            return new ScriptedUrlFieldConfiguration(url, displayName);
        }
    }
}

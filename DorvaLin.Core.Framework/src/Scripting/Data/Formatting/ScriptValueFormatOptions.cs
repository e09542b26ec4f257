/*
 * Bundles value-formatting options for scripts under the keys decimalPlaces, unit and dateFormat;
 * every member is nullable or a reference, so any of them may be absent.
 */
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.Formatting
{
    [ScriptMap]
    public class ScriptValueFormatOptions
    {
        [ScriptMapProperty("decimalPlaces")]
        public int? DecimalPlaces { get; set; }

        [ScriptMapProperty("unit")]
        public string Unit { get; set; }

        [ScriptMapProperty("dateFormat")]
        public ScriptDateFormatOptions DateFormat { get; set; }
    }
}

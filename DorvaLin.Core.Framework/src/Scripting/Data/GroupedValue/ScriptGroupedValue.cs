/*
 * A grouped value for scripts: the untyped raw value, an optional decimal form and a display
 * string, keyed raw, numeric and display.
 */
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.GroupedValue
{
    [ScriptMap]
    public class ScriptGroupedValue
    {
        [ScriptMapProperty("raw")]
        public object Raw { get; set; }

        [ScriptMapProperty("numeric")]
        public decimal? Numeric { get; set; }

        [ScriptMapProperty("display")]
        public string Display { get; set; }
    }
}

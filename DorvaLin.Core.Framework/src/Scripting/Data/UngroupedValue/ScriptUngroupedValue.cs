/*
 * An ungrouped value for scripts: the untyped raw value and its display string, keyed raw and
 * display.
 */
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.UngroupedValue
{
    [ScriptMap]
    public class ScriptUngroupedValue
    {
        [ScriptMapProperty("raw")]
        public object Raw { get; set; }

        [ScriptMapProperty("display")]
        public string Display { get; set; }
    }
}

/*
 * Result handed to scripts for grouped data: an array of group entries under groups, plus one
 * shared set of formatting options under formatting.
 */
using DorvaLin.Core.Framework.Scripting.Data.Formatting;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.GroupedValue
{
    [ScriptMap]
    public class ScriptGroupedValueResult
    {
        [ScriptMapProperty("groups")]
        public ScriptGroupedValueGroup[] Groups { get; set; }

        [ScriptMapProperty("formatting")]
        public ScriptValueFormatOptions Formatting { get; set; }
    }
}

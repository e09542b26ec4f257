/*
 * Result handed to scripts for a single ungrouped value, holding optional metadata, the value and
 * formatting options under _metadata, value and formatting.
 */
using DorvaLin.Core.Framework.Scripting.Data.Formatting;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.UngroupedValue
{
    [ScriptMap]
    public class ScriptUngroupedValueResult
    {
        [ScriptMapProperty("_metadata")]
        public object Metadata { get; set; }

        [ScriptMapProperty("value")]
        public ScriptUngroupedValue Value { get; set; }

        [ScriptMapProperty("formatting")]
        public ScriptValueFormatOptions Formatting { get; set; }

        public ScriptUngroupedValueResult()
        {
        }

        /// <summary>
        /// Wraps the argument as Raw only; Display, Metadata and Formatting stay null.
        /// </summary>
        public ScriptUngroupedValueResult(object value)
        {
            Value = new ScriptUngroupedValue { Raw = value };
        }
    }
}

/*
 * Formats ungrouped script values with a custom unit, and grouped values with format options, into
 * strings.
 */
using DorvaLin.Core.Framework.Scripting.Data.GroupedValue;
using DorvaLin.Core.Framework.Scripting.Data.UngroupedValue;

namespace DorvaLin.Core.Framework.Scripting.Data.Formatting
{
    public interface IScriptValueFormatter
    {

        string Format(ScriptUngroupedValueResult value, string customUnit);
        string Format(ScriptGroupedValue value, ScriptValueFormatOptions formatOptions);

    }
}

/*
 * Holds optional date-formatting switches for scripts under the keys date, time, seconds and
 * preferRelativeDay; each flag is nullable, so null means the flag was not given.
 */
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.Formatting
{
    [ScriptMap]
    public class ScriptDateFormatOptions
    {
        [ScriptMapProperty("date")]
        public bool? Date { get; set; }

        [ScriptMapProperty("time")]
        public bool? Time { get; set; }

        [ScriptMapProperty("seconds")]
        public bool? Seconds { get; set; }

        [ScriptMapProperty("preferRelativeDay")]
        public bool? PreferRelativeDay { get; set; }
    }
}

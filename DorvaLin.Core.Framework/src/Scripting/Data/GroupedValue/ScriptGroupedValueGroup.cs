/*
 * One group entry for scripts: metadata under the _metadata key, the group's label held in Name
 * but mapped to the key group, its grouped value and an optional color.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.GroupedValue
{
    [ScriptMap]
    public class ScriptGroupedValueGroup
    {
        [ScriptMapProperty("_metadata")]
        public object Metadata { get; set; }

        [ScriptMapProperty("group")]
        public string Name { get; set; }

        [ScriptMapProperty("value")]
        public ScriptGroupedValue Value { get; set; }

        [ScriptMapProperty("color")]
        public Color? Color { get; set; }
    }
}

/*
 * Base class for module objects that tells scripts, through reusingDisabled, whether the
 * subclass's reusing strategy is NotReused.
 */
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Modules
{
    public abstract class ScriptModuleObjectBase : ScriptObjectBase
    {
        [ScriptObjectProperty("reusingDisabled")]
        public bool ReusingDisabled => ReusingStrategy == ScriptModuleObjectReusingStrategy.NotReused;

        public abstract ScriptModuleObjectReusingStrategy ReusingStrategy { get; }
    }
}

/*
 * Sets whether a module's script object is not reused, reused on the same context, or reused on
 * all contexts.
 */
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Modules
{
    public enum ScriptModuleObjectReusingStrategy
    {

        NotReused,
        ReusedOnSameContext,
        ReusedOnAllContexts

    }
}

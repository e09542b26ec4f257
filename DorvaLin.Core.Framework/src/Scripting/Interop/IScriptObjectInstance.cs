/*
 * The object behind a script object, with a property cache that can be cleared.
 */
namespace DorvaLin.Core.Framework.Scripting.Interop
{
    public interface IScriptObjectInstance
    {

        ScriptObjectBase ScriptObject { get; }

        void ClearPropertyCache();

    }
}

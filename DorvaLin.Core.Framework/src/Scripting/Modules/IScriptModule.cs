/*
 * A script module whose value is returned as an untyped object.
 */
namespace DorvaLin.Core.Framework.Scripting.Modules
{
    public interface IScriptModule
    {

        object GetScriptValue();

    }
}

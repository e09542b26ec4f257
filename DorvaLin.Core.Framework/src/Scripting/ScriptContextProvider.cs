/*
 * A delegate that returns a script context each time it is invoked.
 */
namespace DorvaLin.Core.Framework.Scripting
{
    public delegate IScriptContext ScriptContextProvider();
}

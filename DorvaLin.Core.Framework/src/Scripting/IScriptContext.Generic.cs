/*
 * Typed script context: ParseScript turns source text into the engine's source type, marked as
 * user script or not, and Evaluate runs that into a typed ScriptResult.
 */
namespace DorvaLin.Core.Framework.Scripting {
    public interface IScriptContext<TScriptValueType, TScriptSourceType> : IScriptContext {
        TScriptSourceType ParseScript(string source, bool isUserScript);

        ScriptResult<TReturnValueType> Evaluate<TReturnValueType>(TScriptSourceType scriptSource,
            ScriptExecutionOptions options = default(ScriptExecutionOptions));
    }
}

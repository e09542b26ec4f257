using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Scripting
{
    /// <summary>
    /// ExecuteAsync returns a Task that the caller may await or ignore; Evaluate returns a typed
    /// ScriptResult without a Task. Both take options, which default to null.
    /// </summary>
    public interface IScriptInstance
    {

        /// <summary>
        /// Executes this <see cref="IScriptInstance"/>.
        /// </summary>
        /// <returns>a task that <em>can be</em> awaited by the caller.</returns>
        /// <exception cref="ScriptExecutionFailedException">if anything goes wrong when executing the script.</exception>
        System.Threading.Tasks.Task ExecuteAsync(ScriptExecutionOptions options = null);

        /// <summary>
        /// Evaluates this script using the current changed script settings
        /// </summary>
        /// <exception cref="ScriptExecutionFailedException">if anything goes wrong when executing the script.</exception>
        ScriptResult<TResultValue> Evaluate<TResultValue>(ScriptExecutionOptions options = null);

    }
}

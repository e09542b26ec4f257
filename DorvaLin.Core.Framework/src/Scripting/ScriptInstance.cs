/*
 * Holds a script's source and parses it once, on first use, through its context, then reuses the
 * parsed script for every later execution. Evaluate turns any exception from parsing or evaluating
 * into a failed ScriptResult. ExecuteAsync lets such exceptions propagate and awaits the result's
 * task.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Scripting
{
    public class ScriptInstance : IScriptInstance
    {
        private IScriptContext _scriptContext;
        private string _source;
        private IScript _parsedScript;
        /// <summary>
        /// The lock makes concurrent first calls parse the source only once.
        /// </summary>
        private readonly object _parseLock = new object();

        public ScriptInstance(string source, IScriptContext scriptContext)
        {
            _source = source;
            _scriptContext = scriptContext;
        }

        public async Task ExecuteAsync(ScriptExecutionOptions options = null)
        {
            CheckParseScript();

            // A parse failure is thrown here before anything is awaited; evaluation failures
            // surface when the result's task is awaited.
            await _scriptContext.Evaluate<object>(_parsedScript, options).GetAsync();
        }

        public ScriptResult<TResultValue> Evaluate<TResultValue>(ScriptExecutionOptions options = null)
        {
            try
            {
                CheckParseScript();

                return _scriptContext.Evaluate<TResultValue>(_parsedScript, options);
            }
            catch (System.Exception exception)
            {
                return new ScriptResult<TResultValue>(exception);
            }
        }

        private void CheckParseScript()
        {
            lock (_parseLock)
            {
                if (_parsedScript != null)
                {
                    return;
                }

                _parsedScript = _scriptContext.ParseScript(_source);
                // The source is dropped only after a successful parse; if ParseScript throws,
                // _source is kept and the next call tries again.
                _source = null;
            }
        }
    }
}

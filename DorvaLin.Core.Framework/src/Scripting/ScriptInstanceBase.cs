/*
 * Wraps one piece of user script source for repeated runs. The current context parses it once, on
 * first use, and the parsed form is reused afterwards. Before each run, a busy context is swapped
 * for a sibling from the factory, so evaluation never reenters a context that is still executing.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Scripting
{
    public abstract class ScriptInstanceBase<TScriptValueType, TScriptSourceType> : IScriptInstance
    {
        #region Fields

        private readonly IScriptFactory _scriptFactory;
        private readonly object _parseLock = new object();

        private IScriptContext<TScriptValueType, TScriptSourceType> _scriptContext;
        private string _source;
        private TScriptSourceType _parsedScript;

        #endregion

        #region Constructor

        protected ScriptInstanceBase(IScriptFactory scriptFactory, string source,
            IScriptContext<TScriptValueType, TScriptSourceType> scriptContext)
        {
            _scriptFactory = scriptFactory;
            _source = source;
            _scriptContext = scriptContext;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs for side effects only: the result is evaluated as object, awaited and discarded.
        /// </summary>
        public async Task ExecuteAsync(ScriptExecutionOptions options = default)
        {
            CheckContextExecuting();
            CheckParseScript();

            await _scriptContext.Evaluate<object>(_parsedScript, options).GetAsync();
        }

        public ScriptResult<TNativeReturnValueType> Evaluate<TNativeReturnValueType>(
            ScriptExecutionOptions options = default)
        {
            CheckContextExecuting();
            CheckParseScript();

            return _scriptContext.Evaluate<TNativeReturnValueType>(_parsedScript, options);
        }

        private void CheckContextExecuting()
        {
            // Check if context is currently executing, e.g. invoked another script context. The context cannot logically
            // be reentered, therefore we need to allocate a sibling context instance to evaluate the source.
            if (_scriptContext.IsExecuting)
            {
                // The sibling replaces the stored context for good, so later runs use it too,
                // along with the script parsed by the earlier context.
                var context = _scriptFactory.CreateScriptContext(_scriptContext);
                _scriptContext = context as IScriptContext<TScriptValueType, TScriptSourceType>;
            }
        }

        private void CheckParseScript()
        {
            // Parsing as a user script happens once under the lock. The source is cleared only
            // after ParseScript returns, so a parse that throws keeps the source and is attempted
            // again on the next run.
            lock (_parseLock)
            {
                if (_parsedScript != null) return;

                _parsedScript = _scriptContext.ParseScript(_source, true);
                _source = null;
            }
        }
        #endregion
    }
}

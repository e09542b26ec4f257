/*
 * Evaluates a script-backed property to a typed value, either synchronously through GetValue or by
 * awaiting GetValueAsync. The script instance is created once from the property source and run
 * again on each evaluation. A result is reused between calls only while a change listener exists,
 * because OnScriptChanged is what drops a stale result. The listener is created and torn down by
 * the register and unregister callbacks handed to the event coordinator, and OnUnload shuts it
 * down for good. Both getters record the last completed value, so that a pending or failed
 * evaluation can fall back to it or to the caller's default.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Events;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Scripting.Data;
using DorvaLin.Core.Framework.Scripting.Evaluators.Listeners;

namespace DorvaLin.Core.Framework.Scripting.Evaluators
{
    public class ScriptPropertyEvaluator<TReturnValueType> : IValueEvaluator<TReturnValueType>
    {
        private readonly ScriptContextProvider _scriptContextProvider;

        private readonly IScriptProperty _scriptProperty;
        private IScriptInstance _scriptInstance;

        private IScriptChangeListener _scriptChangeListener;

        private readonly ScriptEvaluatorOptions _options;

        private readonly IProgressTracker _progressTracker;

        /// <summary>
        /// Latest result from EvaluateScript, which may still be pending. It is read back only
        /// through GetCachedResult.
        /// </summary>
        private ScriptResult<TReturnValueType> _cachedResult;

        private IScriptContext ScriptContext => _scriptContextProvider?.Invoke();

        // Evaluations are always done on the same thread the evaluator was created
        // We can therefore keep this state safely without synchronisation or volatile
        private TReturnValueType _lastCompletedValue;
        private bool _lastCompletedValueValid;

        private bool _isUnloaded;

        private readonly EventCoordinator<ValueEvaluatorEventHandler> _valueChangedEventCoordinator;

        /// <summary>
        /// Having a listener is also what turns caching on; see GetCachedResult.
        /// </summary>
        private bool HasValueChangedListenersAttached => _scriptChangeListener != null;

        public event ValueEvaluatorEventHandler ValueChanged
        {
            // With DisableChangeListening the coordinator is never created, so adding or removing
            // handlers does nothing and ValueChanged is never raised.
            add { _valueChangedEventCoordinator?.Add(value); }
            remove {  _valueChangedEventCoordinator?.Remove(value); }
        }

        public ScriptPropertyEvaluator(ScriptContextProvider scriptContextProvider, IScriptProperty scriptProperty,
            ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default, IProgressTracker progressTracker = null)
        {
            _scriptContextProvider = scriptContextProvider;
            _scriptProperty = scriptProperty;

            _options = options;
            _progressTracker = progressTracker;

            if (!options.HasFlag(ScriptEvaluatorOptions.DisableChangeListening))
            {
                // RegisterToChanges and UnregisterFromChanges are private and are handed only to
                // this coordinator, so the listener's lifetime is driven through it.
                _valueChangedEventCoordinator =
                    new EventCoordinator<ValueEvaluatorEventHandler>(RegisterToChanges, UnregisterFromChanges,
                        RaiseValueChanged);
            }
        }

        public TReturnValueType GetValue(TReturnValueType defaultValue = default(TReturnValueType))
        {
            var cachedResult = GetCachedResult();
            if (cachedResult == null)
            {
                cachedResult = EvaluateScript(defaultValue);
                _cachedResult = cachedResult;

                // For a pending result the tracker is started here and finished in the
                // continuation once the task ends.
                if (cachedResult.IsPending)
                {
                    _progressTracker?.Start();

                    cachedResult.GetAsync().ContinueOnSameContext(TaskContinuationOptions.None, task =>
                    {
                        // Reading Exception marks a faulted task's exception as observed, so it is
                        // not reported as unobserved later.
                        var unused = task.Exception;

                        if (task.IsFaulted)
                        {
                            // A failed evaluation discards the previous value, so later fallbacks
                            // return the caller's default rather than stale data.
                            ClearLastCompletedReturnValue();
                        }
                        else if (task.Status == TaskStatus.RanToCompletion)
                        {
                            SetLastCompletedReturnValue(((Task<TReturnValueType>) task).Result);
                        }

                        _progressTracker?.Finish();
                        // Raised after success, fault and cancellation alike. A cancelled task
                        // leaves the last completed value untouched.
                        TriggerValueChanged();
                    });

                    // Until the task ends, the caller gets the previous completed value or, if
                    // there is none, the default. For example, a first GetValue(5) returns 5. Once
                    // the task yields 7 and a listener is attached, the next call takes the same
                    // cached result, now complete, and returns 7.
                    return GetLastCompletedReturnValue(defaultValue);
                }
            }

            // Reached when the cached result comes from an earlier call whose task has not ended.
            // No second continuation is attached and the progress tracker is not started again.
            if (cachedResult.IsPending)
            {
                // The task is running somewhere else

                return GetLastCompletedReturnValue(defaultValue);
            }

            // After clearing, the fallback is always the defaultValue argument.
            if (cachedResult.IsFailed || !cachedResult.TryGet(out TReturnValueType value))
            {
                ClearLastCompletedReturnValue();

                return GetLastCompletedReturnValue(defaultValue);
            }


            SetLastCompletedReturnValue(value);

            return value;
        }

        public async Task<TReturnValueType> GetValueAsync(
            TReturnValueType defaultValue = default(TReturnValueType),
            CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                _progressTracker?.Start();

                ScriptResult<TReturnValueType> cachedResult = GetCachedResult();

                if (cachedResult == null)
                {
                    cachedResult = EvaluateScript(defaultValue);
                }

                // Stored even without a listener, although GetCachedResult ignores it until one is
                // attached.
                _cachedResult = cachedResult;

                // Exceptions other than ScriptException are not caught below and propagate, and
                // the finally block still finishes the tracker.
                var value = await cachedResult.GetAsync().AsCancelable(cancellationToken);

                SetLastCompletedReturnValue(value);

                return value;
            }
            catch (ScriptException )
            {
                ClearLastCompletedReturnValue();

                return GetLastCompletedReturnValue(defaultValue);
            }
            finally
            {
                _progressTracker?.Finish();
            }
        }

        private ScriptResult<TReturnValueType> GetCachedResult()
        {
            // Without a listener nothing would clear _cachedResult when the script's inputs
            // change, so each call evaluates again instead.
            return HasValueChangedListenersAttached ? _cachedResult : null;
        }

        private ScriptResult<TReturnValueType> EvaluateScript(TReturnValueType defaultValue)
        {
            // With no script property, the default is wrapped as an already completed result and
            // no script instance is created.
            if (_scriptProperty == null)
            {
                return new ScriptResult<TReturnValueType>(defaultValue);
            }

            if (_scriptInstance == null)
            {
                // Created once from the property source and reused for every later evaluation.
                _scriptInstance =
                    ScriptContext.CreateScriptInstance(_scriptProperty.Source);
            }

            return _scriptInstance.Evaluate<TReturnValueType>(CreateExecutionOptions());
        }

        private void SetLastCompletedReturnValue(TReturnValueType value)
        {
            _lastCompletedValue = value;
            _lastCompletedValueValid = true;
        }

        private void ClearLastCompletedReturnValue()
        {
            _lastCompletedValue = default(TReturnValueType);
            _lastCompletedValueValid = false;
        }

        private TReturnValueType GetLastCompletedReturnValue(TReturnValueType defaultValue)
        {
            if (!_lastCompletedValueValid)
            {
                return defaultValue;
            }

            return _lastCompletedValue;
        }

        private ScriptExecutionOptions CreateExecutionOptions()
        {
            var executionOptions = new ScriptExecutionOptions();

            // Only context-item inputs add settings; any other kind of input yields empty options.
            if (!(_scriptProperty.Inputs is ScriptContextItemInputsProperty contextItemInputs))
            {
                return executionOptions;
            }

            foreach (string contextItemName in contextItemInputs.ContextItemNames)
            {
                // Items with no id collection are skipped, and only the field names of the ids are
                // passed on.
                if (contextItemInputs.TryGetIdsForContextItem(contextItemName, out var idFieldCollection))
                {
                    executionOptions.SetContextItemFields(contextItemName, idFieldCollection.GetFieldNamesOnly());
                }
            }

            return executionOptions;
        }

        private void RegisterToChanges()
        {
            // Refuses after unload, when listening is disabled, or when a listener already exists,
            // so at most one listener is ever subscribed at a time.
            if (_isUnloaded || _options.HasFlag(ScriptEvaluatorOptions.DisableChangeListening) || _scriptChangeListener != null)
            {
                return;
            }

            // Creating the listener makes GetCachedResult start returning results cached from now on.
            _cachedResult = null;
            _scriptChangeListener = ScriptContext.CreateScriptChangeListener(_scriptProperty);
            _scriptChangeListener.Changed += OnScriptChanged;
        }

        private void UnregisterFromChanges()
        {
            if (_scriptChangeListener == null)
            {
                return;
            }

            _scriptChangeListener.Changed -= OnScriptChanged;
            // Dropping the reference also turns caching off, because
            // HasValueChangedListenersAttached reads this field.
            _scriptChangeListener.Dispose();
            _scriptChangeListener = null;
        }

        private void OnScriptChanged(object sender, EventArgs eventArgs)
        {
            // Always clear result to avoid reentrancy. A new result is produced by calling GetValue.
            _cachedResult = null;

            TriggerValueChanged();
        }

        private void TriggerValueChanged()
        {
            _valueChangedEventCoordinator?.Invoke();
        }

        private void RaiseValueChanged(ValueEvaluatorEventHandler eventHandler)
        {
            // Each handler receives this evaluator as its only argument.
            eventHandler(this);
        }

        public void OnUnload()
        {
            // Set before unregistering, so any later RegisterToChanges call returns without
            // creating a listener again.
            _isUnloaded = true;

            UnregisterFromChanges();
        }
    }
}

/*
 * Combines a base boolean with a list of conditions into one value, with the combining rule
 * supplied by subclasses through CalculateValue. ValueChanged is raised whenever that value
 * changes. Every path that can alter the result calls CheckValueChanged, which recomputes the
 * value and compares it with the last known one. These paths are adding a condition, setting the
 * base value, enabling deferred conditions, a condition reporting a change, a token reevaluation,
 * and reading Value. Deferred conditions stay in the list with Enabled false until
 * EnableDeferredConditions switches them on.
 */
namespace DorvaLin.Core.Framework.Condition
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DorvaLin.Core.Framework.Common.Binding;
    using DorvaLin.Core.Framework.Condition.Handler;
    using DorvaLin.Core.Framework.Form;
    using DorvaLin.Core.Framework.Widget;
    using LogManager = VelreRa.Logging.LogManager;

    public abstract class ConditionAggregator : BaseViewModel, IConditionAggregator
    {
        protected static readonly VelreRa.Logging.ILogger Logger = LogManager.Get<ConditionAggregator>();

        /// <summary>
        /// The source form and widget are captured when AddConditionHandler builds a condition.
        /// InitializeSource must therefore run before handlers are added; later calls do not affect
        /// conditions that already exist.
        /// </summary>
        private WidgetViewModel _sourceWidget;
        private IFormViewModel _sourceForm;

        private readonly ConditionToken _globalConditionToken;

        /// <summary>
        /// Starts at the base value, not a computed result, so the first recompute raises
        /// ValueChanged when conditions change the outcome. Example: an And aggregator with default
        /// true gets a function condition returning false, and adding it fires a change from true
        /// to false.
        /// </summary>
        private bool _lastKnownValue;

        protected bool BaseValue;

        protected List<Condition> Conditions { get; } = new List<Condition>();

        protected abstract bool CalculateValue();

        public event ConditionValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Reading Value can raise ValueChanged as a side effect, because it recomputes first.
        /// </summary>
        public bool Value => GetValue();

        protected ConditionAggregator(bool defaultValue)
        {
            BaseValue = defaultValue;

            _lastKnownValue = BaseValue;
            // A single token is shared by every function condition, and reevaluating it recomputes
            // the whole aggregator.
            _globalConditionToken = new ConditionToken(CheckValueChanged);
        }

        private bool GetValue()
        {
            CheckValueChanged();

            return _lastKnownValue;
        }

        public void SetBaseValue(bool value)
        {
            BaseValue = value;
            CheckValueChanged();
        }

        /// <summary>
        /// Raises ValueChanged only when the freshly computed value differs from the last known
        /// one. Repeated recomputes with an unchanged result stay silent.
        /// </summary>
        private void CheckValueChanged()
        {
            bool priorValue = _lastKnownValue;
            bool newValue = CalculateValue();

            if (priorValue == newValue)
            {
                return;
            }

            _lastKnownValue = newValue;
            ValueChanged?.Invoke(this, new ConditionValueChangedArgs(priorValue, newValue));
        }

        /// <summary>
        /// A plain function cannot announce changes. The returned token lets callers force a
        /// recompute after the function's inputs change. Setting deferEvaluation creates the
        /// condition disabled.
        /// </summary>
        public IConditionToken AddConditionFunc(Func<bool> conditionFunc, bool deferEvaluation = false)
        {
            var condition = new Condition(conditionFunc, !deferEvaluation);
            AddCondition(condition);

            CheckValueChanged();

            return _globalConditionToken;
        }

        public void AddConditionHandler(IConditionHandler conditionHandler, bool deferEvaluation = false)
        {
            var condition = new Condition(conditionHandler, _sourceForm, _sourceWidget, !deferEvaluation);
            AddCondition(condition);

            CheckValueChanged();
        }

        private void AddCondition(Condition condition)
        {
            condition.ValueChanged += OnConditionValueChanged;

            Conditions.Add(condition);
        }

        public void InitializeSource(WidgetViewModel sourceWidget, IFormViewModel sourceForm)
        {
            _sourceWidget = sourceWidget;
            _sourceForm = sourceForm;
        }

        /// <summary>
        /// Deferred conditions are collected first and then enabled, so the value is recomputed
        /// once. If nothing was deferred, no recompute happens.
        /// </summary>
        public void EnableDeferredConditions()
        {
            Condition[] deferredConditions =
                Conditions.Where(condition => !condition.Enabled)
                    .ToArray();

            if (!deferredConditions.Any())
            {
                return;
            }

            foreach (Condition condition in deferredConditions)
            {
                condition.Enabled = true;
            }

            CheckValueChanged();
        }

        /// <summary>
        /// A throwing condition is logged and reported as null rather than stopping the
        /// aggregation. The And subclass counts null as not false, so it passes. The Or subclass
        /// counts null as not true, so it fails.
        /// </summary>
        protected bool? EvaluateCondition(Condition condition)
        {
            try
            {
                return condition.Value;
            }
            catch (Exception ex)
            {
                Logger.Error("Failed evaluating condition.", ex);
                return null;
            }
        }

        private void OnConditionValueChanged(object sender, ConditionValueChangedArgs eventArgs)
        {
            CheckValueChanged();
        }

        /// <summary>
        /// Each condition is unsubscribed before it is unloaded, so a late handler notification no
        /// longer reaches this aggregator. Subscribers to this aggregator's own ValueChanged are
        /// left attached.
        /// </summary>
        public override void OnUnload()
        {
            foreach (Condition condition in Conditions)
            {
                condition.ValueChanged -= OnConditionValueChanged;
                condition.OnUnload();
            }

            Conditions.Clear();

            _sourceForm = null;
            _sourceWidget = null;

            base.OnUnload();
        }

        /// <summary>
        /// Wraps one condition, either a function or a handler, together with its enabled flag and
        /// an optional cached result.
        /// </summary>
        protected class Condition
        {
            private Func<bool> _conditionFunc;
            private IConditionHandler _conditionHandler;

            /// <summary>
            /// True only for handlers that announce their own changes. Those results are cached;
            /// plain functions are evaluated on every read.
            /// </summary>
            private readonly bool _cachedMode;
            private bool? _cachedValue;

            public bool Enabled { get; set; }

            public bool Value => GetValue();

            public event ConditionValueChangedEventHandler ValueChanged;

            public Condition(Func<bool> conditionFunc, bool enabled)
            {
                _conditionFunc = conditionFunc;
                _cachedMode = false;

                Enabled = enabled;
            }

            public Condition(IConditionHandler conditionHandler, IFormViewModel sourceForm,
                WidgetViewModel sourceWidget, bool enabled)
            {
                _conditionHandler = conditionHandler;

                // The form and widget passed here are fixed into the function for the condition's
                // whole life.
                _conditionFunc = () => conditionHandler.GetConditionResult(sourceForm, sourceWidget);

                _cachedMode = conditionHandler is IChangeNotifyingConditionHandler;
                if (_cachedMode)
                {
                    ((IChangeNotifyingConditionHandler) conditionHandler).ValueChanged += OnConditionHandlerValueChanged;
                }

                Enabled = enabled;
            }

            /// <summary>
            /// In cached mode, the first read computes and stores the result, and later reads
            /// return the stored value until the handler reports a change.
            /// </summary>
            private bool GetValue()
            {
                if (_cachedMode && _cachedValue.HasValue)
                {
                    return _cachedValue.Value;
                }

                bool result = _conditionFunc();

                if (_cachedMode)
                {
                    _cachedValue = result;
                }

                return result;
            }

            /// <summary>
            /// Recomputes immediately, even when the condition is disabled, and passes the prior
            /// cache as OldValue. That is null if the value was never read before. The event fires
            /// even when the result is the same, and the aggregator's comparison filters that out.
            /// </summary>
            private void OnConditionHandlerValueChanged(object sender, EventArgs eventArgs)
            {
                bool? previousValue = _cachedValue;
                _cachedValue = _conditionFunc();

                ValueChanged?.Invoke(this, new ConditionValueChangedArgs(previousValue, _cachedValue.Value));
            }

            /// <summary>
            /// After this the condition must not be read, because its function has been cleared.
            /// </summary>
            public void OnUnload()
            {
                _conditionFunc = null;

                (_conditionHandler as IChangeNotifyingConditionHandler)?.OnUnload();
                _conditionHandler = null;
            }
        }

        /// <summary>
        /// Lets callers outside the aggregator trigger a recompute without exposing the aggregator
        /// itself.
        /// </summary>
        private class ConditionToken : IConditionToken
        {
            private readonly Action _checkValueChangedAction;

            public ConditionToken(Action checkValueChangedAction)
            {
                _checkValueChangedAction = checkValueChangedAction;
            }

            public void Reevaluate()
            {
                _checkValueChangedAction.Invoke();
            }
        }
    }
}

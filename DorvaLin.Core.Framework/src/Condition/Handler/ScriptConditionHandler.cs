/*
 * Evaluates a boolean condition script lazily and re-raises the script evaluator's change
 * notifications as this handler's own ValueChanged event. The evaluator is built on the first
 * GetConditionResult call and reused afterwards. OnUnload detaches the relay and unloads the
 * evaluator.
 */
using System;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Condition.Handler
{
    public class ScriptConditionHandler : IChangeNotifyingConditionHandler
    {
        private readonly ConditionScriptProperty _conditionScriptProperty;
        private ScriptPropertyEvaluator<bool> _scriptEvaluator;

        public event EventHandler ValueChanged;

        public ScriptConditionHandler(ConditionScriptProperty conditionScriptProperty)
        {
            _conditionScriptProperty = conditionScriptProperty;
        }

        public bool GetConditionResult(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            if (_scriptEvaluator == null)
            {
                // The context provider captures the sourceForm from the first call only, so later
                // calls with a different form still read the first form's ScriptContext.
                _scriptEvaluator = new ScriptPropertyEvaluator<bool>(new ScriptContextProvider(() => sourceForm.ScriptContext), _conditionScriptProperty, ScriptEvaluatorOptions.Default, null);
                _scriptEvaluator.ValueChanged += OnScriptValueChanged;
            }

            return _scriptEvaluator.GetValue(false);
        }

        private void OnScriptValueChanged(IValueEvaluator valueEvaluator)
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public void OnUnload()
        {
            if (_scriptEvaluator != null)
            {
                // Unsubscribing first means no further notification from the evaluator reaches
                // ValueChanged.
                _scriptEvaluator.ValueChanged -= OnScriptValueChanged;
                _scriptEvaluator.OnUnload();
            }
        }
    }
}

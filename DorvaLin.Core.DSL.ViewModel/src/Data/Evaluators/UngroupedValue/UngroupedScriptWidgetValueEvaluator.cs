/*
 * Evaluates a widget's ungrouped value by running a script property and formatting its result with
 * the resolved unit. The underlying script evaluator is created on the first GetValueAsync call,
 * and its change notifications are forwarded as this evaluator's ValueChanged. Each returned value
 * also carries a deferred way to build an items context item when the script result came from an
 * aggregation. OnUnload releases the script evaluator, so the next evaluation creates a fresh one.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Scripting.Data.Aggregation;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Data.Formatting;
using DorvaLin.Core.Framework.Scripting.Data.UngroupedValue;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.UngroupedValue
{
    public class UngroupedScriptWidgetValueEvaluator : UngroupedWidgetValueEvaluator
    {
        private readonly IScriptValueFormatter _scriptValueFormatter;
        private readonly ScriptProperty _script;

        private IValueEvaluator<ScriptUngroupedValueResult> _valueEvaluator;

        public UngroupedScriptWidgetValueEvaluator(IScriptEvaluatorFactory scriptEvaluatorFactory, IScriptValueFormatter scriptValueFormatter, ScriptContextProvider scriptContextProvider, ScriptableProperty<string> customUnitProperty, ScriptProperty script) : base(scriptEvaluatorFactory, scriptContextProvider, customUnitProperty)
        {
            _scriptValueFormatter = scriptValueFormatter;
            _script = script;
        }

        protected override async Task<IUngroupedWidgetValue> GetValueAsync(string unit, CancellationToken cancellationToken)
        {
            // Creation waits until a value is first requested; after unload the null check builds
            // and subscribes a new evaluator.
            if (_valueEvaluator == null)
            {
                _valueEvaluator = CreateValueEvaluator();
                _valueEvaluator.ValueChanged += OnScriptValueChanged;
            }

            var value = await _valueEvaluator.GetValueAsync(cancellationToken: cancellationToken);
            // The lambda captures this result, so the items context item is built from the same
            // evaluation that produced the text, and only when a caller asks for it.
            return new UngroupedWidgetValue(_scriptValueFormatter.Format(value, unit), () => GetSourceContextItem(value));
        }

        private IMassDataContextItem GetSourceContextItem(ScriptUngroupedValueResult ungroupedValue)
        {
            // A null result, or one whose Metadata is not an IScriptAggregation, gives a null
            // item.
            var scriptAggregation = ungroupedValue?.Metadata as IScriptAggregation;

            return scriptAggregation?.CreateItemsContextItem();
        }

        private IValueEvaluator<ScriptUngroupedValueResult> CreateValueEvaluator()
        {
            return ScriptEvaluatorFactory.CreateForScriptProperty<ScriptUngroupedValueResult>(ScriptContextProvider, _script, ScriptEvaluatorOptions);
        }

        private void OnScriptValueChanged(IValueEvaluator valueEvaluator)
        {
            RaiseValueChanged();
        }

        public override void OnUnload()
        {
            if (_valueEvaluator != null)
            {
                // Detaching before unloading keeps later notifications from the discarded
                // evaluator from raising ValueChanged here.
                _valueEvaluator.ValueChanged -= OnScriptValueChanged;
                _valueEvaluator.OnUnload();
                _valueEvaluator = null;
            }

            base.OnUnload();
        }
    }
}

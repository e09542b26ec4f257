/*
 * Chooses and builds the evaluator for a widget's ungrouped value property, holding the shared
 * services each kind of evaluator needs. Sources are checked in a fixed order: script first, then
 * field, then aggregation. An empty static value is returned when none of these is set or the
 * property itself is null. Only the script, field and aggregation evaluators receive the custom
 * unit property, while static values are returned as given.
 */
using DorvaLin.Core.Framework.Scripting.Evaluators;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Data.Formatting;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.UngroupedValue
{
    public class UngroupedWidgetValueEvaluatorFactory : IUngroupedWidgetValueEvaluatorFactory
    {
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly IValueFormatterService _valueFormatterService;
        private readonly ITimerFactory _timerFactory;
        private readonly IScriptValueFormatter _scriptValueFormatter;

        public UngroupedWidgetValueEvaluatorFactory(IScriptEvaluatorFactory scriptEvaluatorFactory, IValueFormatterService valueFormatterService, ITimerFactory timerFactory, IScriptValueFormatter scriptValueFormatter)
        {
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _valueFormatterService = valueFormatterService;
            _timerFactory = timerFactory;
            _scriptValueFormatter = scriptValueFormatter;
        }

        public IValueEvaluator<IUngroupedWidgetValue> CreateMetricEvaluator(IContext context, ScriptContextProvider scriptContextProvider, UngroupedValueProperty valueProperty, ScriptableProperty<string> customUnitProperty = null, RefreshMode refreshMode = RefreshMode.Static)
        {
            if (valueProperty?.Script != null)
            {
                // A script holder without an actual script carries a plain value, which is wrapped
                // as is in a static evaluator with no unit formatting.
                if (valueProperty.Script.ContainsScript)
                    return new UngroupedScriptWidgetValueEvaluator(_scriptEvaluatorFactory, _scriptValueFormatter, scriptContextProvider, customUnitProperty, valueProperty.Script.Script);

                return new StaticValueEvaluator<IUngroupedWidgetValue>(new UngroupedWidgetValue(valueProperty.Script.StaticValue));
            }

            // Reached only when Script is null, so a property that sets both Script and Field
            // evaluates the script.
            if (valueProperty?.Field != null)
                return new UngroupedFieldWidgetValueEvaluator(_scriptEvaluatorFactory, scriptContextProvider, customUnitProperty, _valueFormatterService, context, valueProperty.Field);

            // The refresh mode and the timer factory are passed only to this evaluator; the other
            // branches do not use them.
            if (valueProperty?.Aggregation != null)
                return new UngroupedAggregationContextItemWidgetValueEvaluator(_scriptEvaluatorFactory, scriptContextProvider, customUnitProperty, context, _timerFactory, valueProperty.Aggregation, refreshMode);

            // A null property or one with no source yields an evaluator whose value is empty text.
            return new StaticValueEvaluator<IUngroupedWidgetValue>(new UngroupedWidgetValue(string.Empty));
        }
    }
}

/*
 * Serves as the base for ungrouped widget value evaluators, splitting each evaluation into
 * resolving a display unit and then computing the value for that unit. The public GetValueAsync is
 * sealed: it evaluates the optional custom unit property first, passes the result to the
 * subclass's protected GetValueAsync, and turns any failure other than cancellation into a logged
 * empty value. The unit evaluator is created lazily, and its changes raise ValueChanged, so a unit
 * change re-triggers evaluation. Subclasses call base.OnUnload after releasing their own
 * evaluators.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.UngroupedValue
{
    public abstract class UngroupedWidgetValueEvaluator : AsyncBridgeValueEvaluator<IUngroupedWidgetValue>
    {
        protected static readonly ILogger Logger = LogManager.Get<UngroupedWidgetValueEvaluator>();

        protected readonly IScriptEvaluatorFactory ScriptEvaluatorFactory;
        protected readonly ScriptContextProvider ScriptContextProvider;
        /// <summary>
        /// Always ScriptEvaluatorOptions.Default; subclasses pass it when building their own script
        /// evaluators.
        /// </summary>
        protected readonly ScriptEvaluatorOptions ScriptEvaluatorOptions;

        private readonly ScriptableProperty<string> _customUnitProperty;
        private IValueEvaluator<string> _customUnitEvaluator;

        protected UngroupedWidgetValueEvaluator(IScriptEvaluatorFactory scriptEvaluatorFactory, ScriptContextProvider scriptContextProvider, ScriptableProperty<string> customUnitProperty)
        {
            ScriptEvaluatorFactory = scriptEvaluatorFactory;
            ScriptContextProvider = scriptContextProvider;
            ScriptEvaluatorOptions = ScriptEvaluatorOptions.Default;

            _customUnitProperty = customUnitProperty;
        }

        protected abstract Task<IUngroupedWidgetValue> GetValueAsync(string unit, CancellationToken cancellationToken);

        public sealed override async Task<IUngroupedWidgetValue> GetValueAsync(IUngroupedWidgetValue defaultValue = null, CancellationToken cancellationToken = new CancellationToken())
        {
            try
            {
                // The unit is awaited before the value, so the subclass receives the unit current
                // at this call.
                var unit = await GetCustomUnitAsync(cancellationToken);
                return await GetValueAsync(unit, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates unchanged so callers can tell it apart from a failed
                // evaluation.
                throw;
            }
            catch (Exception e)
            {
                Logger.Error("Failed getting aggregation value", e);
                // The widget then shows empty text instead of surfacing the exception.
                return new UngroupedWidgetValue(string.Empty);
            }
        }

        private async Task<string> GetCustomUnitAsync(CancellationToken cancellationToken)
        {
            if (_customUnitEvaluator == null)
            {
                _customUnitEvaluator = CreateCustomUnitEvaluator();
                _customUnitEvaluator.ValueChanged += OnCustomUnitChanged;
            }

            // string.Empty is passed as the default value for the unit evaluator.
            return await _customUnitEvaluator.GetValueAsync(string.Empty, cancellationToken);
        }

        private IValueEvaluator<string> CreateCustomUnitEvaluator()
        {
            // Without a custom unit property the unit is a constant empty string, which subclasses
            // treat as no unit.
            if (_customUnitProperty == null)
                return new StaticValueEvaluator<string>(string.Empty);

            return ScriptEvaluatorFactory.CreateForScriptableProperty(ScriptContextProvider, _customUnitProperty, ScriptEvaluatorOptions);
        }

        private void OnCustomUnitChanged(IValueEvaluator valueEvaluator)
        {
            RaiseValueChanged();
        }

        public override void OnUnload()
        {
            if (_customUnitEvaluator != null)
            {
                _customUnitEvaluator.ValueChanged -= OnCustomUnitChanged;
                _customUnitEvaluator.OnUnload();
                // Nulling the evaluator lets the next evaluation create and subscribe a new one.
                _customUnitEvaluator = null;
            }
        }
    }
}

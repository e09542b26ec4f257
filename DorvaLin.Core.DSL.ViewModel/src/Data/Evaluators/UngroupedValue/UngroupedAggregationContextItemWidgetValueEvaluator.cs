using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Util;
using ITimer = VelreRa.Util.ITimer;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.UngroupedValue
{
    /// <inheritdoc />
    public class UngroupedAggregationContextItemWidgetValueEvaluator : UngroupedWidgetValueEvaluator
    {
        /// <summary>
        /// Context
        /// </summary>
        private readonly IContext _context;
        
        /// <summary>
        /// Factory for creating a timer
        /// </summary>
        private readonly ITimerFactory _timerFactory;
        
        /// <summary>
        /// Property naming the context item to read the aggregation from.
        /// </summary>
        private readonly UngroupedAggregationContextItemProperty _aggregationContextItemProperty;

        /// <summary>
        /// Refresh mode to use.
        /// </summary>
        private readonly RefreshMode _refreshMode;
        
        /// <summary>
        /// Context item to read the aggregation from.
        /// </summary>
        private IContextItemWithUngroupedAggregation _contextItem;

        /// <summary>
        /// Timer which can be used to refresh the widget on a regular base
        /// </summary>
        private ITimer _timer;

        /// <summary>
        /// Constructor.
        /// </summary>
        public UngroupedAggregationContextItemWidgetValueEvaluator(
            IScriptEvaluatorFactory scriptEvaluatorFactory,
            ScriptContextProvider scriptContextProvider, 
            ScriptableProperty<string> customUnitProperty,
            IContext context, 
            ITimerFactory timerFactory, 
            UngroupedAggregationContextItemProperty aggregationContextItemProperty, 
            RefreshMode refreshMode) 
            : base(scriptEvaluatorFactory, scriptContextProvider, customUnitProperty)
        {
            _context = context;
            _timerFactory = timerFactory;
            _aggregationContextItemProperty = aggregationContextItemProperty;
            _refreshMode = refreshMode;
        }
        

        /// <inheritdoc />
        protected override async Task<IUngroupedWidgetValue> GetValueAsync(string unit, CancellationToken cancellationToken)
        {
            // The context item must be resolved before formatting, otherwise
            // GetFormattedValueAsync returns an empty string.
            InitializeContextItem();
            // The timer is created on first evaluation and reused afterwards, so repeated calls
            // never start a second timer.
            InitializeTimer();
            var formattedValue = await GetFormattedValueAsync(unit, cancellationToken);
            // The clone callback is passed instead of a clone so the source item is only copied
            // when actually requested.
            return new UngroupedWidgetValue(formattedValue, CloneSourceContextItem);
        }

        /// <summary>
        /// Initializes the context item reference.
        /// </summary>
        private void InitializeContextItem()
        {
            // Resolving only once avoids subscribing to ChangeDetected repeatedly, which would
            // raise duplicate value changes.
            if (this._contextItem != null)
            {
                // Context item is set already. Nothing to do.
                return;
            }

            // When lookup fails, _contextItem stays null and lookup is retried on the next
            // evaluation.
            if (!_context.TryGetItemOrPrimary(_aggregationContextItemProperty.ContextItemName, out _contextItem))
            {
                // No element found.
                return;
            }

            // Register for change events.
            _contextItem.ChangeDetected += OnChangeDetected;
        }

        /// <summary>
        /// Executes the evaluation of the value for this evaluator.
        /// </summary>
        private async Task<string> GetFormattedValueAsync(string unit, CancellationToken cancellationToken)
        {
            if (_contextItem == null)
                return string.Empty;

            try
            {
                var aggregation = await _contextItem.AggregateUngroupedAsync(cancellationToken);
                var options = GetFormatOptions(aggregation, unit);
                var formattedValue = aggregation.Value.FormatValue(options);
                return formattedValue ?? string.Empty;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the caller sees an aborted evaluation instead of an
                // empty value.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and shown as an empty value so the widget keeps
                // rendering.
                Logger.Error($"Failed loading the aggregated value.", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the appropriate format options to use.
        /// </summary>
        private CoreAggregatedValueFormatOptions GetFormatOptions(ICoreUngroupedAggregation aggregation, string unit)
        {
            var options = new CoreAggregatedValueFormatOptions.Builder();
            // For counts a missing value is shown as "0" without a unit, since a count of nothing
            // is zero rather than blank.
            if (aggregation.Function == AggregationFunction.Count)
            {
                // If we did not find anything, use 0 in the correct format.
                options.WithMissingValuePlaceholder(0.ToString(CultureInfo.InvariantCulture)).WithValueFormatOptions(ValueFormatOptions.NoSuffix);
            }
            else
            {
                // Otherwise format using the default format options.
                options.WithValueFormatOptions(ValueFormatOptions.Default);
            }

            // A custom unit is applied only when given; an empty string leaves the default unit
            // handling.
            if (!string.IsNullOrEmpty(unit))
            {
                options.WithCustomUnit(unit);
            }

            return options.Build();
        }

        /// <summary>
        /// Clones the source context item used to calculate the aggregation.
        /// </summary>
        private IMassDataContextItem CloneSourceContextItem()
        {
            // Returns null when the item has no cloneable mass-data source, e.g. when no context
            // item was found.
            return ((_contextItem as IContextItemWithAggregation)?.SourceContextItem as ICloneableContextItem)?.Clone() as IMassDataContextItem;
        }

        /// <summary>
        /// Initializes the timer for refreshing this value.
        /// </summary>
        private void InitializeTimer()
        {
            // Timer setup is skipped when one already runs or refreshing is disabled.
            if (this._timer != null || this._refreshMode == RefreshMode.Never)
                return;

            // The refresh mode's numeric value is the interval in minutes, e.g. a value of 5 gives
            // 300000 milliseconds.
            var span = TimeSpan.FromMinutes((int)this._refreshMode);
            this._timer = this._timerFactory.CreateTimer(OnRefreshInterval, (int)span.TotalMilliseconds, true);
            this._timer.Start();
        }

        /// <summary>
        /// Raised on a regular base. Triggers the recalculation of the widget
        /// </summary>
        private void OnRefreshInterval()
        {
            RaiseValueChanged();
        }

        /// <summary>
        /// Raised when a change of the context item was detected. Triggers the recalculation of the widget.
        /// </summary>
        private void OnChangeDetected(IContextItemWithChangeDetection contextItem)
        {
            this.RaiseValueChanged();
        }

        /// <inheritdoc />
        public override void OnUnload()
        {
            // Stopping and clearing the timer lets a later evaluation start a fresh one after
            // reload.
            if (this._timer != null)
            {
                this._timer.Stop();
                this._timer = null;
            }

            if (this._contextItem != null)
            {
                // Unsubscribing releases the handler from the context item; clearing the field
                // makes the next evaluation resolve and subscribe again.
                this._contextItem.ChangeDetected -= OnChangeDetected;
                this._contextItem = null;
            }
            base.OnUnload();
        }
    }
}

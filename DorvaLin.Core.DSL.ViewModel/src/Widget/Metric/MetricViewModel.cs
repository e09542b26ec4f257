/*
 * View model for a metric tile showing a caption, a formatted value, an optional reference value
 * and a script-driven background color. ApplyContext builds property chains that push evaluator
 * results through the main thread dispatcher into BackgroundColor, UngroupedValue and
 * UngroupedReferenceValue. Setting an ungrouped value updates its display string, and for the main
 * value also reevaluates tile visibility. In read mode, tapping a value opens a table of the items
 * behind it. OnUnload disposes the chains.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Metric;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.UngroupedValue;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using Color = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Metric
{
    public class MetricViewModel: WidgetViewModel<IMetricDefinition>
    {
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly IUngroupedWidgetValueEvaluatorFactory _ungroupedWidgetValueEvaluatorFactory;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// Registered with VisibilityAggregator using GetVisible; the Value setter calls Reevaluate
        /// on it so visibility follows the value.
        /// </summary>
        private readonly IConditionToken _visibilityConditionToken;

        private string _caption;

        public string Caption
        {
            get { return _caption; }
            private set
            {
                _caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }

        private ValueEvaluatorPropertyChain _valuePropertyChain;
        /// <summary>
        /// Stays false until Value is assigned once, which separates "not loaded yet" from "loaded
        /// but empty".
        /// </summary>
        private bool _valueValid;
        private string _value;
        /// <summary>
        /// Both null and the empty string count as no value.
        /// </summary>
        private bool HasValue => !String.IsNullOrEmpty(_value);

        public string Value
        {
            get
            {
                // There are three display states: an empty string before the first assignment, "-"
                // once assigned but empty, otherwise the value itself.
                if (!_valueValid)
                {
                    return string.Empty;
                }

                return HasValue ? _value : "-";
            }
            set
            {
                // Only skips once a value has been accepted. The very first assignment always goes
                // through even when it is null, so _valueValid flips to true, visibility is
                // reevaluated and the display changes from "" to "-".
                if (_valueValid && (_value == value))
                {
                    return;
                }

                _valueValid = true;
                _value = value;
                _visibilityConditionToken.Reevaluate();
                OnPropertyChanged(nameof(Value));
            }
        }

        private IUngroupedWidgetValue _ungroupedValue;

        public IUngroupedWidgetValue UngroupedValue
        {
            get { return _ungroupedValue; }
            set
            {
                _ungroupedValue = value;
                // A null ungrouped value sets Value to null, which displays as "-" and counts as
                // no value in GetVisible.
                Value = _ungroupedValue?.FormattedValue;
            }
        }

        private ValueEvaluatorPropertyChain _backgroundColorPropertyChain;
        private Color _backgroundColor;

        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        /// <summary>
        /// True only when the definition has a reference data source; false when Definition is
        /// null.
        /// </summary>
        public bool HasReferenceValue => Definition?.ReferenceDataSource != null;

        private string _referenceCaption;

        public string ReferenceCaption
        {
            get { return _referenceCaption; }
            set
            {
                _referenceCaption = value;
                OnPropertyChanged(nameof(ReferenceCaption));
            }
        }

        private ValueEvaluatorPropertyChain _referenceValuePropertyChain;
        private string _referenceValue;

        public string ReferenceValue
        {
            get
            {
                // Unlike Value, there is no "not loaded" state here, so null or empty always shows
                // "-".
                return (String.IsNullOrEmpty(_referenceValue) ? "-" : _referenceValue);
            }
            set
            {
                _referenceValue = value;
                OnPropertyChanged(nameof(ReferenceValue));
            }
        }

        private IUngroupedWidgetValue _ungroupedReferenceValue;

        public IUngroupedWidgetValue UngroupedReferenceValue
        {
            get { return _ungroupedReferenceValue; }
            set
            {
                _ungroupedReferenceValue = value;
                ReferenceValue = _ungroupedReferenceValue?.FormattedValue;
            }
        }

        /// <summary>
        /// Each read creates a new SimpleCommand; the navigation target decides at tap time whether
        /// anything happens.
        /// </summary>
        public virtual ICommand ValueTapCommand => new SimpleCommand(NavigateToValueTableView);

        public virtual ICommand ReferenceValueTapCommand => new SimpleCommand(NavigateToReferenceValueTableView);

        public MetricViewModel(IScriptEvaluatorFactory scriptEvaluatorFactory,
                               IUngroupedWidgetValueEvaluatorFactory ungroupedWidgetValueEvaluatorFactory,
                               IMainThreadDispatcher mainThreadDispatcher)
        {
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _ungroupedWidgetValueEvaluatorFactory = ungroupedWidgetValueEvaluatorFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
            
            // Registered in the constructor, so the tile reports hidden from the start until the
            // first Value assignment.
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(GetVisible);
        }

        /// <summary>
        /// For example, an empty value with AutoHide DISABLED stays visible. A null Definition
        /// makes the comparison false, so an empty tile is then hidden.
        /// </summary>
        private bool GetVisible()
        {
            if (!_valueValid)
            {
                return false;
            }

            // With no value the tile stays visible only when AutoHide is DISABLED; any other mode
            // hides an empty tile.
            return HasValue || (Definition?.AutoHide == AutoHideMode.DISABLED);
        }

        /// <summary>
        /// Definition and OwnerForm are read only after base.ApplyContext has completed. Each chain
        /// is awaited in turn.
        /// </summary>
        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Null captions become empty strings, so bindings never receive null.
            // NavigateToTableView also relies on this when deciding whether to pass a title.
            Caption = Definition?.Caption ?? string.Empty;
            ReferenceCaption = Definition?.ReferenceCaption ?? string.Empty;

            // Binds BackgroundColor to a nullable script evaluator for the definition's Color
            // property. ScriptContextProvider calls GetScriptContext each time it is asked, so the
            // current owner form's script context is used.
            _backgroundColorPropertyChain = await ValueEvaluatorPropertyChainBuilder.Create(_mainThreadDispatcher)
                                                                                    .For(this, viewModel => viewModel.BackgroundColor)
                                                                                    .To(_scriptEvaluatorFactory.CreateNullableForScriptableProperty<ColorProperty, Color>(new ScriptContextProvider(GetScriptContext), Definition?.Color))
                                                                                    .ApplyAsync();

            // Falls back to RefreshMode.Default when Definition?.Refresh yields null. The same
            // mode is shared by the value and reference evaluators.
            RefreshMode refreshMode = Definition?.Refresh ?? RefreshMode.Default;

            // Without a data source, no chain sets UngroupedValue here. _valueValid then stays
            // false and GetVisible keeps the tile hidden unless Value is set elsewhere.
            if (Definition?.DataSource != null)
            {
                _valuePropertyChain = await ValueEvaluatorPropertyChainBuilder.Create(_mainThreadDispatcher)
                                                                              .For(this, viewModel => viewModel.UngroupedValue)
                                                                              .To(_ungroupedWidgetValueEvaluatorFactory.CreateMetricEvaluator(
                                                                                  context,
                                                                                  new ScriptContextProvider(GetScriptContext),
                                                                                  Definition?.DataSource,
                                                                                  Definition?.CustomUnit,
                                                                                  refreshMode))
                                                                              .WithProgressTracker(OwnerForm?.ProgressTracker)
                                                                              .AlwaysSetUnchangedPropertyValues()
                                                                              .ApplyAsync();
            }

            // Built whether or not ReferenceDataSource is null. The view can use HasReferenceValue
            // to decide whether to show this part, and ReferenceValue shows "-" until a value
            // arrives.
            _referenceValuePropertyChain = await ValueEvaluatorPropertyChainBuilder.Create(_mainThreadDispatcher)
                                                                                   .For(this, viewModel => viewModel.UngroupedReferenceValue)
                                                                                   .To(_ungroupedWidgetValueEvaluatorFactory.CreateMetricEvaluator(
                                                                                       context, 
                                                                                       new ScriptContextProvider(GetScriptContext),
                                                                                       Definition?.ReferenceDataSource,
                                                                                       Definition?.ReferenceCustomUnit,
                                                                                       refreshMode))
                                                                                   .WithProgressTracker(OwnerForm?.ProgressTracker)
                                                                                   .ApplyAsync();
        }

        /// <summary>
        /// Returns null when the view model has no owner form.
        /// </summary>
        private IScriptContext GetScriptContext()
        {
            return OwnerForm?.ScriptContext;
        }

        private void NavigateToValueTableView()
        {
            // Navigation is allowed only in read mode; taps in any other form state are ignored.
            if (Mode != FormState.Read)
            {
                return;
            }

            IMassDataContextItem itemsContextItem = UngroupedValue?.CreateItemsContextItem();
            // No table is opened when there is no ungrouped value or it yields no items context
            // item.
            if (itemsContextItem == null)
            {
                return;
            }

            NavigateToTableView(itemsContextItem);
        }

        private void NavigateToReferenceValueTableView()
        {
            if (Mode != FormState.Read)
            {
                return;
            }

            IMassDataContextItem itemsContextItem = UngroupedReferenceValue?.CreateItemsContextItem();
            if (itemsContextItem == null)
            {
                return;
            }

            NavigateToTableView(itemsContextItem);
        }

        /// <summary>
        /// Exports the items context item as the main context of the target form. The caption
        /// becomes its title only when non-empty. Nothing happens if there is no owner form.
        /// </summary>
        private void NavigateToTableView(IMassDataContextItem itemsContextItem)
        {
            NavigationOptions options = new NavigationOptions(NavigationFlags.None)
                .WithExportedContext(context => context.ExportMain(itemsContextItem))
                .WithFormParameters(formParametersBuilder =>
                {
                    if (!string.IsNullOrEmpty(Caption))
                    {
                        formParametersBuilder.WithParameter(new TitleFormParameter(Caption));
                    }
                });

            OwnerForm?.Navigate(new IntentProperty("smartdesign.base.ShowTable"), options);
        }

        /// <summary>
        /// Null-conditional disposal covers chains that were never built, such as the value chain
        /// when there is no data source, or all three if ApplyContext never ran. The base class
        /// unloads last.
        /// </summary>
        public override void OnUnload()
        {
            _backgroundColorPropertyChain?.Dispose();
            _valuePropertyChain?.Dispose();
            _referenceValuePropertyChain?.Dispose();

            base.OnUnload();
        }
    }
}

/*
 * Supplies the values that ProgressRenderer binds to: a scripted progress value clamped to 0–100,
 * its percentage text, a scripted ring color, and a configuration whose maximum height comes from
 * the definition. ApplyContext builds the evaluators and announces the progress properties. After
 * that, each ValueChanged from the value evaluator announces them again, while the color chain
 * supplies Color. Progress and FormattedProgress are recomputed from the evaluator on every read.
 * OnUnload detaches the value evaluator and disposes the color chain.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Summary;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Progress
{
    public class ScriptedProgressViewModel : WidgetViewModel<IScriptedProgressDefinition>
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        private IValueEvaluator<int?> _valueEvaluator;
        private ValueEvaluatorPropertyChain _colorPropertyChain;
        /// <summary>
        /// Shown until the color chain assigns an evaluated color.
        /// </summary>
        private Color _color = Colors.ProgressWidgetDefaultActiveArcColor;

        /// <summary>
        /// Not stored: each read evaluates the script again through GetProgressValue.
        /// </summary>
        public int? Progress => GetProgressValue();

        public string FormattedProgress => GetFormattedProgress();

        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                OnPropertyChanged(nameof(Color));
            }
        }

        public ProgressConfiguration Configuration { get; set; }

        public ScriptedProgressViewModel(IMainThreadDispatcher mainThreadDispatcher,
                                         IScriptEvaluatorFactory scriptEvaluatorFactory,
                                         IDeviceInfoProvider deviceInfoProvider)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Only the maximum height is taken from the definition; the renderer caps the ring
            // height at it.
            Configuration = new ProgressConfiguration {MaxHeight = Definition?.HeightInPixels};
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // The evaluators read the form's script context, so they are created only after the
            // base class has applied the context.
            SetupEvaluators();

            // Raised explicitly because these computed properties have no setter that would notify
            // bindings.
            OnPropertyChanged(nameof(Progress));
            OnPropertyChanged(nameof(FormattedProgress));
        }

        private void SetupEvaluators()
        {
            // Without a Value script no evaluator exists, so Progress stays null and the renderer
            // shows the empty message or nothing.
            if (Definition.Value != null)
            {
                _valueEvaluator =
                    _scriptEvaluatorFactory.CreateForScriptableProperty<int?>(() => OwnerForm.ScriptContext,
                                                                              Definition.Value,
                                                                              ScriptEvaluatorOptions.Default);
                _valueEvaluator.ValueChanged += OnValueChanged;
            }

            // The chain is built with the main thread dispatcher and targets this view model's
            // Color, fed by an evaluator for the definition's Color property.
            _colorPropertyChain = ValueEvaluatorPropertyChainBuilder.To<ScriptedProgressViewModel, Color>(
                ValueEvaluatorPropertyChainBuilder.Create(_mainThreadDispatcher)
                                                  .For(this, viewModel => viewModel.Color),
                _scriptEvaluatorFactory.CreateNullableForScriptableProperty<ColorProperty, Color>(() => OwnerForm?.ScriptContext,
                                                                            Definition?.Color,
                                                                            ScriptEvaluatorOptions.Default))
                                                          .Apply();
        }

        private void OnValueChanged(IValueEvaluator valueEvaluator)
        {
            OnPropertyChanged(nameof(Progress));
            OnPropertyChanged(nameof(FormattedProgress));
        }

        private int? GetProgressValue()
        {
            // Out-of-range script results are clamped: 130 becomes 100 and −5 becomes 0. A missing
            // evaluator or a null result gives null.
            var progress = _valueEvaluator?.GetValue();
            if (progress == null)
            {
                return null;
            }

            if (progress.Value > 100)
            {
                return 100;
            }

            if (progress.Value < 0)
            {
                return 0;
            }

            return progress.Value;
        }

        private string GetFormattedProgress()
        {
            if (Progress == null)
            {
                return string.Empty;
            }

            // P0 formats the fraction as a whole percentage in the device's format culture: 42
            // becomes 0.42 and is shown as 42 with that culture's percent symbol and spacing.
            return (Progress.Value/100.0D).ToString(@"P0", _deviceInfoProvider.FormatCulture);
        }

        public override void OnUnload()
        {
            if (_valueEvaluator != null)
            {
                // Unsubscribing first stops later value changes from raising notifications;
                // clearing the field makes a repeated OnUnload skip this block and makes Progress
                // read null.
                _valueEvaluator.ValueChanged -= OnValueChanged;
                _valueEvaluator.OnUnload();
                _valueEvaluator = null;
            }

            _colorPropertyChain.Dispose();

            base.OnUnload();
        }
    }
}

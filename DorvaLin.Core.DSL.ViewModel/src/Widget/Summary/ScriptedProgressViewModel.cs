/*
 * Supplies a progress percentage, its localized text, a colour and an optional height to the
 * progress renderers, taken from scripts in the widget definition. ApplyContext creates the
 * evaluators. After that, Progress and FormattedProgress are computed on each read from the value
 * evaluator rather than stored, and OnValueChanged raises notifications for both. A property chain
 * writes the colour script's result into Color. OnUnload detaches and releases the evaluators.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Summary;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary
{
    public class ScriptedProgressViewModel : WidgetViewModel<IScriptedProgressDefinition>
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        private IValueEvaluator<int?> _valueEvaluator;
        private ValueEvaluatorPropertyChain _colorPropertyChain;

        /// <summary>
        /// Nothing is cached; each read evaluates again and clamps.
        /// </summary>
        public int? Progress => GetProgressValue();

        public string FormattedProgress => GetFormattedProgress();

        public Color Color
        {
            get => _color;
            set
            {
                _color = value;
                OnPropertyChanged(nameof(Color));
            }
        }

        /// <summary>
        /// Turns the definition's pixel height into a CrossDimension, or null when no height or no
        /// definition is set.
        /// </summary>
        public CrossDimension? MaxHeight => Definition?.HeightInPixels != null ? (CrossDimension)(double)Definition.HeightInPixels.Value : (CrossDimension?)null;

        #region Instance Fields

        private Color _color = Colors.ProgressWidgetDefaultActiveArcColor;
        #endregion

        public ScriptedProgressViewModel(IMainThreadDispatcher mainThreadDispatcher, IScriptEvaluatorFactory scriptEvaluatorFactory, IDeviceInfoProvider deviceInfoProvider)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            // The evaluators are created after the base has applied the context, and the
            // notifications after that let bound renderers read the first values.
            SetupEvaluators();
          
            OnPropertyChanged(nameof(Progress));
            OnPropertyChanged(nameof(FormattedProgress));
        }

        private void SetupEvaluators()
        {
            // Without a Value script no evaluator exists and Progress stays null, so the renderer
            // shows the empty message or nothing.
            if (Definition.Value != null)
            {
                // The provider reads OwnerForm.ScriptContext through a lambda, at evaluation time
                // rather than now.
                _valueEvaluator = _scriptEvaluatorFactory.CreateForScriptableProperty<int?>(new ScriptContextProvider(() => OwnerForm.ScriptContext), Definition.Value, ScriptEvaluatorOptions.Default);
                _valueEvaluator.ValueChanged += OnValueChanged;
            }

            // Connects the colour script's evaluator to the Color property through the main-thread
            // dispatcher, so script results arrive as Color sets that raise change notifications.
            _colorPropertyChain = ValueEvaluatorPropertyChainBuilder.To(
                    ValueEvaluatorPropertyChainBuilder.Create(_mainThreadDispatcher).For(this, viewModel => viewModel.Color),
                    _scriptEvaluatorFactory.CreateNullableForScriptableProperty<ColorProperty, Color>(new ScriptContextProvider(() => OwnerForm?.ScriptContext), Definition?.Color, ScriptEvaluatorOptions.Default),
                    true)
                 .Apply();
        }

        private void OnValueChanged(IValueEvaluator valueEvaluator)
        {
            OnPropertyChanged(nameof(Progress));
            OnPropertyChanged(nameof(FormattedProgress));
        }

        private int? GetProgressValue()
        {
            var progress = _valueEvaluator?.GetValue();

            if (progress == null)
            {
                return null;
            }

            // Clamped to 0..100: 130 becomes 100 and -5 becomes 0.
            if (progress > 100)
            {
                return 100;
            }

            if (progress < 0)
            {
                return 0;
            }

            return progress;
        }

        private string GetFormattedProgress()
        {
            if (Progress == null)
            {
                return string.Empty;
            }

            // The "P0" format multiplies by 100 and rounds to a whole percent in the device's
            // culture, so 42 gives 0.42, which formats as 42 with that culture's percent sign;
            // null gives an empty string.
            var progress = Progress.Value / 100.0;
            return progress.ToString("P0", _deviceInfoProvider.FormatCulture);
        }

        public override void OnUnload()
        {
            // Unsubscribing stops further notifications, and clearing the field makes Progress
            // return null from now on.
            if (_valueEvaluator != null)
            {
                _valueEvaluator.ValueChanged -= OnValueChanged;
                _valueEvaluator.OnUnload();
                _valueEvaluator = null;
            }

            _colorPropertyChain.Dispose();
            base.OnUnload();
        }
    }
}

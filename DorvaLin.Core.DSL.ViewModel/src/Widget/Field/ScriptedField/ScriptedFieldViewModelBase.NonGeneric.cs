/*
 * Read-only field view model whose shown value comes from the widget definition's expression.
 * Without a script it shows static text; with one, a script evaluator's result is formatted by the
 * subclass through GetDisplayValue. ApplyContext builds the evaluator and an optional color
 * binding. Script changes then raise property notifications and recheck visibility. Visibility is
 * a condition registered with the aggregator at construction, based on form mode, AutoHide and
 * whether a value exists. OnUnload detaches the evaluator and disposes the color chain, and the
 * field-view-model members return fixed defaults.
 */
#region

using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Resources.Icons;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using FieldState = DorvaLin.Core.DSL.ViewModel.Widget.Field.FieldState;

#endregion

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField
{
	public abstract class ScriptedFieldViewModelBase: WidgetViewModel<IScriptedFieldWidgetDefinition>,
													  IScriptedFieldViewModel
	{
		#region Fields

		private readonly IMainThreadDispatcher _mainThreadDispatcher;
		private readonly IScriptFactory _scriptFactory;
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly IImageProviders _imageProviders;
		private readonly IConditionToken _visibilityConditionToken;

		private ScriptPropertyEvaluator<object> _scriptEvaluator;
		private ValueEvaluatorPropertyChain _valueColorPropertyChain;
		private bool _isCaptionVisible = true;

        #endregion

		#region Constructor

		protected ScriptedFieldViewModelBase(
			IMainThreadDispatcher mainThreadDispatcher,
			IScriptFactory scriptFactory,
			IScriptEvaluatorFactory scriptEvaluatorFactory,
			IImageProviders imageProviders)
		{
			_mainThreadDispatcher = mainThreadDispatcher;
			_scriptFactory = scriptFactory;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _imageProviders = imageProviders;

			// The token is kept so UpdateValues can ask for re-evaluation whenever the script
			// value changes, since visibility depends on HasValue.
			_visibilityConditionToken = VisibilityAggregator.AddConditionFunc(IsVisible);
		}

		#endregion

		#region Properties

		public string Title
		{
			get { return CalculateTitle(); }
		}

		private string CalculateTitle()
		{
			// A missing caption or an empty caption value both fall back to the localized
			// placeholder.
			string caption = Definition.Caption?.Value;

			if (!string.IsNullOrEmpty(caption))
			{
				return caption;
			}

			return Strings.ScriptFieldEmptyCaption;
		}

		/// <summary>
		/// Both the local flag and the definition's ShowCaption must allow the caption, and a
		/// missing definition counts as shown; setting false overrides the definition.
		/// </summary>
		public bool IsCaptionVisible
		{
			get
			{
				if (!_isCaptionVisible)
				{
					return false;
				}

				return Definition?.ShowCaption ?? true;
			}
			set
			{
				_isCaptionVisible = value;
				OnPropertyChanged(nameof(IsCaptionVisible));
			}
		}

        public string Value
		{
			get { return GetValue(); }
		}

		public string StringValue
		{
			get { return Value; }
		}

		/// <summary>
		/// Each read runs GetValue again, which may query the script evaluator.
		/// </summary>
		public bool HasValue
		{
			get { return !string.IsNullOrEmpty(Value); }
		}

		protected object ScriptValue
		{
			// Null before ApplyContext creates an evaluator, when the expression has no script,
			// and after OnUnload.
			get { return _scriptEvaluator?.GetValue(); }
		}

		public ICrossImage Icon
		{
			get
			{
				// When the definition yields no icon, null is returned without asking the image
				// providers.
				CrossIcon icon = CrossIcon.CreateFieldIcon(Definition);
				return icon == null ? null : _imageProviders.GetIconImage(icon);
			}
		}

        public Color? ValueColor
        {
            get { return _valueColor; }
            set
            {
                _valueColor = value;
                OnPropertyChanged(nameof(ValueColor));
            }
        }

        #endregion

        #region Methods

        public async override Task ApplyContext(IContext context)
		{
            // The comparison with true treats a missing expression the same as one without a
            // script.
            if (Definition.Expression?.ContainsScript == true)
			{
				_scriptEvaluator = new ScriptPropertyEvaluator<object>(
					_scriptFactory,
					() => OwnerForm.ScriptContext,
					Definition.Expression.Script);

				// Unsubscribed in OnUnload; without that the evaluator would keep calling back
				// into an unloaded view model.
				_scriptEvaluator.ValueChanged += OnScriptValueChanged;

				// Pushes the first script result out immediately instead of waiting for the first
				// change event.
				UpdateValues();
			}

            if (Definition.Color != null)
            {
                // Binds ValueColor to the evaluated color property, with the script context looked
                // up lazily through OwnerForm and writes going through the main thread dispatcher.
                _valueColorPropertyChain = await ValueEvaluatorPropertyChainBuilder.Create(_mainThreadDispatcher)
                    .For(this, viewModel => viewModel.ValueColor)
                    .To(_scriptEvaluatorFactory.CreateNullableForScriptableProperty<ColorProperty, Color>(() => OwnerForm?.ScriptContext, Definition?.Color))
                    .ApplyAsync();
            }

            // The base class runs only after the evaluator and color binding exist.
            await base.ApplyContext(context);
		}

        /// <summary>
        /// Three cases: no expression gives the empty-value placeholder, an expression without an
        /// active evaluator gives its static value, which may be null, and otherwise the script
        /// result is formatted by the subclass.
        /// </summary>
        private string GetValue()
		{
			if (Definition?.Expression == null)
			{
				return Strings.ScriptFieldEmptyValue;
			}

			if (_scriptEvaluator == null)
			{
				return Definition.Expression?.StaticValue;
			}

			return GetDisplayValue(_scriptEvaluator.GetValue());
		}

		private void OnScriptValueChanged(IValueEvaluator valueEvaluator)
		{
			UpdateValues();
		}

		private void UpdateValues()
		{
			// The subclass hook runs before visibility is rechecked and notifications go out, so
			// anything it updates is already current when bindings read Value.
			OnScriptValueChanged();

			_visibilityConditionToken?.Reevaluate();

			OnPropertyChanged(nameof(Value));
			OnPropertyChanged(nameof(StringValue));
		}

        protected virtual void OnScriptValueChanged() { }

        public override void OnUnload()
		{
			// The evaluator is unsubscribed before being unloaded and then cleared, so later reads
			// fall back to the expression's static value.
			if (_scriptEvaluator != null)
			{
				_scriptEvaluator.ValueChanged -= OnScriptValueChanged;
				_scriptEvaluator.OnUnload();
				_scriptEvaluator = null;
			}

            _valueColorPropertyChain?.Dispose();

			base.OnUnload();
		}

		protected abstract string GetDisplayValue(object value);

        #endregion

        private Color? _valueColor;

		/// <summary>
		/// Always NotEditable; the value is computed, never typed in.
		/// </summary>
		public FieldInputState InputState
		{
			get => FieldInputState.NotEditable;
		}

		/// <summary>
		/// In local create mode the field is shown unless AutoHide is InCreateMode; in local
		/// edit mode it is shown unless AutoHide is InEditMode; otherwise it is visible only when
		/// it has a value.
		/// </summary>
		private bool IsVisible()
		{
			// Example: LocalCreate with AutoHide InCreateMode fails this check, also fails the
			// next one because the mode is not LocalEdit, and so is shown only if HasValue; with
			// no definition, AutoHide reads as null and both local modes show the field.
			if (Mode == FormState.LocalCreate && Definition?.AutoHide != AutoHideMode.InCreateMode)
			{
				return true;
			}

			if (Mode == FormState.LocalEdit && Definition?.AutoHide != AutoHideMode.InEditMode)
			{
				return true;
			}

			return HasValue;
		}

		#region IFieldViewModel

		/// <summary>
		/// A shared empty array, so no action buttons are offered and adding to the list throws
		/// NotSupportedException.
		/// </summary>
		public System.Collections.Generic.IList<FieldActionButtonViewModel> ActionButtons => Array.Empty<FieldActionButtonViewModel>();

		public FieldState FieldState => FieldState.Default;

		public string SublabelText => string.Empty;

		public Base.Resource.Color SublabelTextColor => Base.Resource.Color.Transparent;

		public bool IsSublabelVisible => false;

		public string SublabelIcon => string.Empty;

        #endregion
    }
}

/*
 * Base for read-only fields whose text comes from the widget definition's expression. When that
 * expression contains script, ApplyContext creates an evaluator and subscribes to its changes.
 * Each change then runs the subclass hook, re-evaluates visibility and raises notifications for
 * Value and StringValue. Subclasses turn the evaluator's TScriptResult into text through
 * GetDisplayValue. Without an evaluator, Value falls back to the static value, or to a placeholder
 * when there is no expression. An optional color property is bound to ValueColor, and OnUnload
 * detaches and releases both the evaluator and the color chain.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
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
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using static DorvaLin.Core.Framework.Scripting.Interop.ScriptValues;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField
{
  /// <summary>
  /// TScriptResult is limited to reference types so that ScriptValue can yield null when no
  /// evaluator exists.
  /// </summary>
  public abstract class ScriptedFieldViewModelBase<TScriptResult> : WidgetViewModel<IScriptedFieldWidgetDefinition>, IScriptedFieldViewModel, IFieldViewModel where TScriptResult : class
  {
    private readonly IMainThreadDispatcher _mainThreadDispatcher;
    private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
    private readonly IImageProviders _imageProviders;
    /// <summary>
    /// The token is returned when IsVisible is registered, and it is re-evaluated after every
    /// script value change.
    /// </summary>
    private readonly IConditionToken _visibilityConditionToken;
    private ScriptPropertyEvaluator<TScriptResult> _scriptEvaluator;
    private ValueEvaluatorPropertyChain _valueColorPropertyChain;
    private Color? _valueColor;
    private bool _isCaptionVisible = true;

    public string Title => CalculateTitle();

    /// <summary>
    /// A null or empty caption shows the shared empty-caption string instead.
    /// </summary>
    private string CalculateTitle()
    {
      string caption = Definition.Caption?.Value;
      if (!string.IsNullOrEmpty(caption))
        return caption;
      return Strings.ScriptFieldEmptyCaption;
    }

    public bool IsCaptionVisible
    {
      set
      {
        _isCaptionVisible = value;
        OnPropertyChanged(nameof (IsCaptionVisible));
      }
      get
      {
        // Setting the flag to false hides the caption whatever the definition says. When it is
        // true, the definition's ShowCaption decides, and a missing definition means the caption
        // is shown.
        if (_isCaptionVisible)
          return Definition?.ShowCaption ?? true;
        return false;
      }
    }

    /// <summary>
    /// Value is not cached: each read of Value, StringValue or HasValue calls GetValue and the
    /// subclass formatter again.
    /// </summary>
    public string Value => GetValue();

    public string StringValue => Value;

    public bool HasValue => !string.IsNullOrEmpty(Value);

    protected TScriptResult ScriptValue => _scriptEvaluator?.GetValue();

    public ICrossImage Icon => Definition?.Icon?.Icon == null ? (ICrossImage) null : _imageProviders.GetIconImage(Definition.Icon.Icon, IconImageOptions.Default);

    public Color? ValueColor
    {
      get { return _valueColor; }
      set
      {
        _valueColor = value;
        OnPropertyChanged(nameof (ValueColor));
      }
    }

    /// <summary>
    /// These members return fixed values: the field is never editable and never has action buttons
    /// or a sublabel.
    /// </summary>
    public FieldInputState InputState => FieldInputState.Disabled;

    public IReadOnlyList<FieldActionButtonViewModel> ActionButtons => (IReadOnlyList<FieldActionButtonViewModel>) Array.Empty<FieldActionButtonViewModel>();

    public FieldState FieldState => FieldState.Default;

    public string SublabelText => string.Empty;

    public Color SublabelTextColor => Color.Transparent;

    public bool IsSublabelVisible => false;

    public string SublabelIcon => string.Empty;

    protected ScriptedFieldViewModelBase(IMainThreadDispatcher mainThreadDispatcher, IScriptEvaluatorFactory scriptEvaluatorFactory, IImageProviders imageProviders)
    {
      _mainThreadDispatcher = mainThreadDispatcher;
      _scriptEvaluatorFactory = scriptEvaluatorFactory;
      _imageProviders = imageProviders;
      // IsVisible is registered once, here; the aggregator calls it again whenever the token is
      // re-evaluated.
      _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(new Func<bool>(IsVisible), false);
    }

    public override async Task ApplyContext(IContext context)
    {
      // Without script, no evaluator is created, and GetValue returns the expression's
      // StaticValue.
      if (Definition.Expression?.ContainsScript ?? false)
      {
        // The script context is read from OwnerForm through a lambda each time it is needed, not
        // captured now. The progress tracker is null when there is no owner form.
        _scriptEvaluator = new ScriptPropertyEvaluator<TScriptResult>(new ScriptContextProvider(() => OwnerForm.ScriptContext), (IScriptProperty) Definition.Expression.Script, progressTracker: OwnerForm?.ProgressTracker);
        _scriptEvaluator.ValueChanged += new ValueEvaluatorEventHandler(OnScriptValueChanged);
        // The first update runs immediately, so the initial result and visibility are published
        // without waiting for a change event.
        UpdateValues();
      }
      // The chain is built only when the definition has a color. It writes each evaluated color
      // through the ValueColor setter, which raises its change notification.
      if (Definition.Color != null)
        _valueColorPropertyChain = await ValueEvaluatorPropertyChainBuilder.To(
          ValueEvaluatorPropertyChainBuilder.Create(_mainThreadDispatcher).For(this, viewModel => viewModel.ValueColor),
          _scriptEvaluatorFactory.CreateNullableForScriptableProperty<ColorProperty, Color>(new ScriptContextProvider(() => OwnerForm?.ScriptContext), Definition?.Color),
          true).ApplyAsync();
      await base.ApplyContext(context);
    }

    private string GetValue()
    {
      // The three cases are: no expression gives the empty-value string; an expression without
      // script gives its StaticValue; otherwise the evaluator's current result goes through the
      // subclass formatter.
      if (Definition?.Expression == null)
        return Strings.ScriptFieldEmptyValue;
      if (_scriptEvaluator == null)
        return Definition.Expression?.StaticValue;
      return GetDisplayValue(_scriptEvaluator.GetValue());
    }

    protected abstract string GetDisplayValue(TScriptResult value);

    private void OnScriptValueChanged(IValueEvaluator valueEvaluator) => UpdateValues();

    private void UpdateValues()
    {
      // The subclass hook runs first. Visibility is then re-evaluated, reading HasValue and
      // therefore the new Value, before Value and StringValue notifications are raised.
      OnScriptValueChanged();
      _visibilityConditionToken?.Reevaluate();
      OnPropertyChanged(nameof (Value));
      OnPropertyChanged(nameof (StringValue));
    }

    protected virtual void OnScriptValueChanged()
    {
    }

    public override void OnUnload()
    {
      if (_scriptEvaluator != null)
      {
        // The handler is removed before the evaluator is unloaded, so later events no longer reach
        // this view model. Clearing the field makes Value fall back to StaticValue afterwards.
        _scriptEvaluator.ValueChanged -= new ValueEvaluatorEventHandler(OnScriptValueChanged);
        _scriptEvaluator.OnUnload();
        _scriptEvaluator = (ScriptPropertyEvaluator<TScriptResult>) null;
      }
      _valueColorPropertyChain?.Dispose();
      base.OnUnload();
    }

    private bool IsVisible()
    {
      // In view mode only DISABLED keeps the field always shown; in edit mode everything but ENABLED
      // does. Otherwise it shows only when the formatted value is non-empty.
      if ((Mode == FormState.View && Definition?.AutoHide == AutoHideMode.DISABLED) || (Mode == FormState.Edit && Definition?.AutoHide != AutoHideMode.ENABLED))
        return true;
      // For example, in view mode with AutoHide ENABLED and a script that yields null or "", the
      // field is hidden.
      return HasValue;
    }
  }
}

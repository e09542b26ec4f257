/*
 * Shows, as text, the string value of one field on the context's primary data object; subclasses
 * choose that field through GetTargetField and list the fields it depends on. ApplyContext takes
 * the data object, subscribes to the dependent fields, resolves and subscribes to the target, and
 * loads its value. When a definition color property exists, it also binds ValueColor to a script
 * evaluator. A change to a dependent field re-resolves the target and reloads the value, while a
 * change to the target only reloads it. Each reload re-evaluates visibility through the condition
 * token registered in the constructor. OnUnload detaches all handlers and disposes the color
 * binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.StandardAddress
{
    [UseAssociatedViewForAllSubclassesOf(typeof(IFieldWithHyperlinkValueViewModel))]
    public abstract class StandardAddressFieldViewModelBase<T> : WidgetViewModel<T>, IFieldWithHyperlinkValueViewModel
        where T : IAbstractFieldDefinition, IAutoHidingDefinition
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly IImageProviders _imageProviders;

        /// <summary>
        /// Fields whose ValueChanged is subscribed. They are kept so OnUnload can detach the same
        /// instances.
        /// </summary>
        private ICoreField[] _dependentFields;
        /// <summary>
        /// The field currently displayed. It is swapped whenever a dependent field changes, always
        /// unsubscribing the previous one first.
        /// </summary>
        private ICoreField _targetField;
        private readonly IConditionToken _visibilityConditionToken;

        /// <summary>
        /// Kept only so OnUnload can dispose the ValueColor binding.
        /// </summary>
        private ValueEvaluatorPropertyChain _valueColorPropertyChain;
        private Color? _valueColor;

        public abstract bool Tappable { get; }
        public abstract IAsyncCommand TapCommand { get; }
        protected abstract ScriptableProperty<ColorProperty> DefinitionValueColorProperty { get; }

        protected ICoreDataObject DataObject { get; private set; }

        protected abstract IEnumerable<FieldName> GetDependentFieldNames();
        protected abstract ICoreField GetTargetField();
        /// <summary>
        /// Null until a target field has been resolved.
        /// </summary>
        protected FieldName TargetFieldName => _targetField?.FieldName;

        public string Title => GetTitle();

        private bool _isCaptionVisible = true;

        public bool IsCaptionVisible
        {
            // Shown only if both the local flag and the definition allow it; a missing definition
            // counts as allowing it.
            get { return _isCaptionVisible && (Definition?.ShowCaption ?? true); }
            set
            {
                _isCaptionVisible = value;
                OnPropertyChanged(nameof(IsCaptionVisible));
            }
        }

        /// <summary>
        /// An empty StringValue, including one produced from a null target or null value, counts as
        /// no value.
        /// </summary>
        public bool HasValue => !string.IsNullOrEmpty(StringValue);

        string _stringValue = string.Empty;

        public string StringValue
        {
            get { return _stringValue; }
            protected set
            {
                _stringValue = value;
                OnPropertyChanged(nameof(StringValue));
            }
        }

        /// <summary>
        /// Null when the definition has no icon; otherwise the icon is fetched from the image
        /// providers on every read.
        /// </summary>
        public ICrossImage Icon => Definition?.Icon?.Icon != null ? _imageProviders.GetIconImage(Definition.Icon.Icon, IconImageOptions.Default) : null;

        /// <summary>
        /// Created empty, and this class never adds to it.
        /// </summary>
        public IReadOnlyList<FieldActionButtonViewModel> ActionButtons { get; } = new List<FieldActionButtonViewModel>();

        public Color? ValueColor
        {
            get { return _valueColor; }
            set
            {
                _valueColor = value;
                OnPropertyChanged(nameof(ValueColor));
            }
        }

        /// <summary>
        /// Fixed values that satisfy the hyperlink field interface; this view model has no input
        /// state, sublabel or error display of its own.
        /// </summary>
        public FieldInputState InputState => FieldInputState.Editable;
        public FieldState FieldState => FieldState.Default;
        public string SublabelText => string.Empty;
        public Color SublabelTextColor => Color.Transparent;
        public bool IsSublabelVisible => false;
        public string SublabelIcon => string.Empty;

        protected StandardAddressFieldViewModelBase(IMainThreadDispatcher mainThreadDispatcher, IScriptEvaluatorFactory scriptEvaluatorFactory, IImageProviders imageProviders)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _imageProviders = imageProviders;

            // Registered before any target exists, so GetVisible returns false until ApplyContext
            // resolves a target in Read mode.
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(GetVisible);
        }

        /// <summary>
        /// Visible only in Read mode with a resolved target field; there it shows when it has
        /// a value, or always when AutoHide is DISABLED.
        /// </summary>
        private bool GetVisible()
        {
            if (_targetField != null &&
                (OwnerForm?.Mode == FormState.Read))
            {
                // With AutoHide ENABLED and an empty value the field is hidden. With AutoHide
                // DISABLED it shows even when empty.
                return HasValue || Definition?.AutoHide == AutoHideMode.DISABLED;
            }

            return false;
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // If the context has no primary data item, DataObject keeps whatever it held before.
            if (context.TryGetPrimary(out IContextItemWithDataObject item))
            {
                DataObject = item.DataObject;
            }

            // Without a data object, nothing is subscribed, and the field stays hidden because no
            // target gets resolved.
            if (DataObject != null)
            {
                // Dependents are subscribed before the target is resolved, and the target is
                // resolved before UpdateValue, which reads _targetField.
                RegisterDependentFieldValueChanges();
                RegisterTargetField();
                UpdateValue();

                if (DefinitionValueColorProperty != null)
                {
                    // The script context is read through a lambda, so the evaluator uses whatever
                    // OwnerForm holds when it runs.
                    _valueColorPropertyChain = await ValueEvaluatorPropertyChainBuilder.Create(_mainThreadDispatcher)
                        .For(this, viewModel => viewModel.ValueColor)
                        .To(_scriptEvaluatorFactory.CreateNullableForScriptableProperty<ColorProperty, Color>(() => OwnerForm?.ScriptContext, DefinitionValueColorProperty), true)
                        .ApplyAsync();
                }
            }
        }

        private void RegisterDependentFieldValueChanges()
        {
            // Each dependent name is looked up through the data object's indexer.
            _dependentFields = GetDependentFieldNames()
                .Select(fieldName => DataObject[fieldName])
                .ToArray();

            _dependentFields.ForEach(field => field.ValueChanged += OnDependentFieldChanged);
        }

        private void OnDependentFieldChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // A dependent value may change which field is the target, so the target is re-resolved
            // before the value is reloaded.
            RegisterTargetField();
            UpdateValue();
        }

        private void RegisterTargetField()
        {
            // Detaching the old target first stops its later changes from overwriting the new
            // target's value.
            if (_targetField != null)
            {
                _targetField.ValueChanged -= OnTargetFieldChanged;
            }

            _targetField = GetTargetField();

            if (_targetField != null)
            {
                _targetField.ValueChanged += OnTargetFieldChanged;
            }

            // Title may fall back to the target's caption, so it is refreshed whenever the target
            // is re-resolved.
            OnPropertyChanged(nameof(Title));
        }

        /// <summary>
        /// The widget caption, otherwise the caption of the field currently shown.
        /// </summary>
        private string GetTitle()
        {
            var caption = Definition?.Caption?.Value;
            if (!string.IsNullOrEmpty(caption))
            {
                return caption;
            }

            return _targetField?.Caption ?? string.Empty;
        }

        private void OnTargetFieldChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            UpdateValue();
        }

        private void UpdateValue()
        {
            // A null target or null value both become an empty string, which makes HasValue false.
            StringValue = _targetField?.GetValue<string>() ?? string.Empty;

            // The value may have gone between empty and non-empty, and GetVisible depends on
            // HasValue.
            _visibilityConditionToken?.Reevaluate();
        }

        public override void OnUnload()
        {
            // Handlers are detached so the fields of the data object no longer call into this
            // unloaded view model.
            _dependentFields?.ForEach(field => field.ValueChanged -= OnDependentFieldChanged);
            _dependentFields = null;

            if (_targetField != null)
            {
                _targetField.ValueChanged -= OnTargetFieldChanged;
            }

            _targetField = null;

            // Stops the script-driven ValueColor updates.
            _valueColorPropertyChain?.Dispose();

            base.OnUnload();
        }
    }
}

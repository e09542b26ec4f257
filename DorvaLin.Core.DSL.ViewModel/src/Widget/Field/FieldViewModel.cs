/*
 * Binds a form field widget to one field of a data object found in the form context, and exposes
 * to the view its caption, icon, display string, input state, visibility, action buttons, value
 * colour and validation sub-label. Binding starts in LoadInitialAsync or ApplyContext, depending
 * on EarlyAttachToContext. AttachToContext resolves the context item, and AttachToDataObject takes
 * the field from the item's data object and subscribes to its value, input-state and validation
 * events. When a replaceable context item swaps its data object, the view model detaches,
 * reattaches and raises its property notifications again; OnUnload undoes the subscriptions.
 * Validation merges the field's own async validation with widget rules (mandatory, recommended,
 * external issues) and writes the winning issue to the sub-label on the main thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Validation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    /// <summary>
    /// Derived classes name their value property through ValueFieldName and can hook attach,
    /// detach, replace, value and input-state changes through the virtual On... methods.
    /// </summary>
    public abstract class FieldViewModel : WidgetViewModel<IFieldWidgetDefinition>, IExtensibleFieldViewModel
    {
        protected readonly IMainThreadDispatcher MainThreadDispatcher;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IImageProviders _imageProviders;
        protected readonly IScriptEvaluatorFactory ScriptEvaluatorFactory;
        /// <summary>
        /// Filled through the out parameter of TryGetItemOrPrimary; kept so a replacement can
        /// reread its DataObject and so OnUnload can unsubscribe from it.
        /// </summary>
        protected IContextItemWithDataObject ContextItem;
        /// <summary>
        /// Obtained in the constructor from VisibilityAggregator with GetVisible; Reevaluate is
        /// called whenever the value or the bound field changes.
        /// </summary>
        private readonly IConditionToken _visibilityConditionToken;

        /// <summary>
        /// Makes the widget visible in edit mode while the item has no field yet.
        /// </summary>
        private bool _contextItemIsReplaceable;
        /// <summary>
        /// Only a primary context item can yield an Editable input state; any other item caps it at
        /// ReadOnly.
        /// </summary>
        private bool _contextItemIsPrimary;

        protected ICoreField Field;

        /// <summary>
        /// Definition looked up in the object type repository when a replaceable item has no data
        /// object yet; cleared on every attach and detach.
        /// </summary>
        private IFieldDefinition _fallbackFieldDefinition;
        /// <summary>
        /// Null until the first check, so the first CheckHasValueChanged always raises HasValue.
        /// </summary>
        private bool? _previousHasValue;

        private ValueFormatOptions _displayValueFormatOptions;

        private List<FieldActionButtonViewModel> _actionButtons;

        private string _sublabelIcon;
        private string _sublabelText;
        private bool _isSublabelVisible;
        private bool _isCaptionVisible = true;
        private Color _sublabelTextColor;

        /// <summary>
        /// Disposed in OnUnload through UninitializeValueColor.
        /// </summary>
        private ValueEvaluatorPropertyChain _valueColorPropertyChain;
        private Color? _valueColor;
        private FieldState _fieldState;

        /// <summary>
        /// Issues added from outside through AddValidationIssue; only the first one is ever turned
        /// into a widget issue.
        /// </summary>
        private List<ValidationIssue> _externalValidationIssues;

        private List<IFieldWidgetExtension> _extensions;

        /// <summary>
        /// Property name raised on every value change; null skips that notification and only
        /// StringValue and HasValue are raised.
        /// </summary>
        protected abstract string ValueFieldName { get; }

        /// <summary>
        /// When true, the field binds during LoadInitialAsync instead of ApplyContext.
        /// </summary>
        protected virtual bool EarlyAttachToContext { get { return false; } }

        protected ICoreDataObject DataObject { get; set; }

        /// <summary>
        /// False without a field or with no right on it, which makes InputState Disabled.
        /// </summary>
        protected virtual bool IsEditable
        {
            get { return Field != null && Field.Right > FieldRight.NoRight; }
        }

        /// <summary>
        /// Prefers the bound field's definition and falls back to the repository lookup; null when
        /// neither exists.
        /// </summary>
        protected IFieldDefinition FieldDefinition
        {
            get { return Field?.Definition ?? _fallbackFieldDefinition; }
        }

        public string Title
        {
            get { return GetFieldCaption(); }
        }

        public ICrossImage Icon
        {
            get
            {
                if (Definition?.Icon?.Icon == null)
                    return null;

                return _imageProviders.GetIconImage(Definition.Icon.Icon, IconImageOptions.Default);
            }
        }

        public int MaximumLength
        {
            // 0 when there is no definition at all.
            get { return FieldDefinition?.MaximumLength ?? 0; }
        }

        /// <summary>
        /// The base rule treats having a bound field as having a value; this drives read-mode
        /// visibility and the mandatory and recommended checks.
        /// </summary>
        public virtual bool HasValue 
        {
            get { return Field != null; }
        }

        public bool IsCaptionVisible
        {
            // Both the local flag and the definition must allow the caption; with no definition
            // only the local flag counts.
            get { return _isCaptionVisible && (Definition?.ShowCaption ?? true); }
            set
            {
                _isCaptionVisible = value;
                OnPropertyChanged(nameof(IsCaptionVisible));
            }
        }

        protected override string LocalAccessibilityId
        {
            // For example, a reference named Amount gives "field_Amount".
            get { return string.Format("field_{0}", Definition?.Ref?.Name ?? "UNKNOWN"); }
        }

        protected FieldViewModel(IMainThreadDispatcher mainThreadDispatcher,
                                 IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                 IImageProviders imageProviders,
                                 IScriptEvaluatorFactory scriptEvaluatorFactory)
        {
            MainThreadDispatcher = mainThreadDispatcher;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _imageProviders = imageProviders;
            ScriptEvaluatorFactory = scriptEvaluatorFactory;
            // Registering here lets the visibility aggregator evaluate GetVisible from the start,
            // even before any field is bound.
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(GetVisible);
        }

        public override async Task LoadInitialAsync(IContext context)
        {
            // The base load runs first so Definition is available to AttachToContext.
            await base.LoadInitialAsync(context);
            if (EarlyAttachToContext)
                AttachToContext(context);
        }

        public override async Task ApplyContext(IContext context)
        {
            if (!EarlyAttachToContext)
                AttachToContext(context);

            if (Field != null)
            {
                // Only connect to aggregator when we have a field

                ReadonlyAggregator.ValueChanged += StateChanged;
                EnabledAggregator.ValueChanged += StateChanged;

                // Without a bound field neither the value colour chain nor the base ApplyContext
                // runs.
                await InitializeValueColorAsync();
                await base.ApplyContext(context);
            }
        }

        private void AttachToContext(IContext context)
        {
            // Cleared first so every early return leaves the view model without a field.
            Field = null;

            if (Definition.Ref == null)
                return;

            string contextItemName = Definition.Ref.ContextItemName;
            
            // If no item is found the view model stays without a field, so GetVisible returns
            // false.
            if (!context.TryGetItemOrPrimary(contextItemName, out ContextItem))
                return;

            _contextItemIsReplaceable = ContextItem is IContextItemWithReplaceableDataObject;

            // An empty item name counts as primary; otherwise the name is compared
            // case-insensitively with the context's primary name, so "Order" and "order" match.
            if (string.IsNullOrEmpty(contextItemName))
                _contextItemIsPrimary = true;
            else
            {
                string primaryName;
                if (context.TryGetPrimaryName(out primaryName))
                    _contextItemIsPrimary = string.Equals(contextItemName, primaryName, System.StringComparison.OrdinalIgnoreCase);
                else
                    _contextItemIsPrimary = false;
            }

            if (ContextItem != null)
            {
                var replaceableDataObject = ContextItem as IContextItemWithReplaceableDataObject;
                if (replaceableDataObject != null)
                    replaceableDataObject.DataObjectReplaced += ContextItemOnDataObjectReplaced;

                AttachToDataObject(ContextItem.DataObject);
            }
        }

        /// <summary>
        /// Detach comes first so hooks and extensions still see the old field; then the new object
        /// is bound and NotifyFieldReplaced re-raises visibility, value, input state and title.
        /// </summary>
        private void ContextItemOnDataObjectReplaced(IContextItemWithDataObject contextItem, DataObjectReplacedEventArgs eventargs)
        {
            DetachFromCurrentDataObject();
            AttachToDataObject(ContextItem.DataObject);
            NotifyFieldReplaced();
        }

        /// <summary>
        /// Binds to the given data object, or to only a fallback definition when it is null, and
        /// then raises the matching notifications.
        /// </summary>
        private void AttachToDataObject(ICoreDataObject coreDataObject)
        {
            DataObject = coreDataObject;

            _fallbackFieldDefinition = null;

            if (DataObject == null)
            {
                if (ContextItem is IContextItemWithReplaceableDataObject)
                {
                    // When the context item can be replaced, the object might not have been loaded at this point.
                    // We can still get the IFieldDefinition that is used for other information like captions.

                    ObjectType objectType = ((IContextItemWithObjectType)ContextItem).ObjectType;
                    
                    IObjectTypeDefinition objectTypeDefinition;
                    FieldDefinition fieldDefinition;
                    // The fallback is set only when both the object type and a field with the
                    // reference name are found.
                    if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out objectTypeDefinition) &&
                        objectTypeDefinition.Fields.TryGetValue(Definition.Ref.Name, out fieldDefinition))
                        _fallbackFieldDefinition = fieldDefinition;
                }

                // With no object only the action button states are refreshed; no value or
                // validation notifications are raised.
                NotifyAttachToEmptyField();

                return;
            }

            // The field is taken from the data object by the reference name.
            Field = DataObject[Definition.Ref.Name];

            Field.ValueChanged += FieldOnValueChanged;
            Field.InputStateChanged += FieldInputStateChanged;
            Field.ValidationStateChanged += FieldValidationStateChanged;

            // Type status changes are watched only for fields whose mandatory state depends on
            // them, so validation reruns when that state flips.
            if (IsTypeStatusDependentMandatoryField())
                DataObject.TypeStatus.TypeStatusChanged += OnTypeStatusChanged;
            
            NotifyAttachedToField();
        }

        private void DetachFromCurrentDataObject()
        {
            // Hooks and extensions run before any reference is cleared.
            NotifyFieldDetaching();

            // The check must precede clearing DataObject, because
            // IsTypeStatusDependentMandatoryField reads DataObject and, through FieldDefinition,
            // the still-bound field.
            if (DataObject != null && IsTypeStatusDependentMandatoryField())
                DataObject.TypeStatus.TypeStatusChanged -= OnTypeStatusChanged;

            DataObject = null;
            _fallbackFieldDefinition = null;

            if (Field == null)
                return;

            Field.ValueChanged -= FieldOnValueChanged;
            Field.InputStateChanged -= FieldInputStateChanged;
            Field.ValidationStateChanged -= FieldValidationStateChanged;
            
            Field = null;
        }

        /// <summary>
        /// Runs in order: subclass hook, value notifications, extensions, per-button attach, button
        /// enabled states, then a validation refresh.
        /// </summary>
        private void NotifyAttachedToField()
        {
            OnFieldAttached();
            NotifyValueChanged();

            NotifyExtensionsOnAttach();

            foreach (var actionButton in ActionButtons)
            {
                actionButton.OnFieldAttached(this, Field);
            }

            UpdateActionButtonStates();

            RefreshValidationState();
        }

        protected virtual void OnFieldAttached()
        {
            OnPropertyChanged(nameof(Title));
        }

        private void NotifyAttachToEmptyField()
        {
            UpdateActionButtonStates();
        }

        private void NotifyFieldDetaching()
        {
            OnFieldDetaching();
            
            NotifyExtensionsOnDetach();
        }

        protected virtual void OnFieldDetaching()
        {
        }

        private void NotifyFieldReplaced()
        {
            // Visibility is reevaluated first so the view hides or shows the widget before the
            // value and input state are re-raised.
            _visibilityConditionToken.Reevaluate();
            OnFieldReplaced();
            NotifyValueChanged();
            NotifyFieldInputStateChange();
            OnPropertyChanged(nameof(Title));
        }

        protected virtual void OnFieldReplaced()
        {
        }

        internal void FieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            NotifyValueChanged();
        }

        /// <summary>
        /// For subclasses whose value arrives after binding: raises the value notifications and
        /// then awaits validation instead of firing it off.
        /// </summary>
        protected async Task NotifyDelayedValueInitializationAsync()
        {
            NotifyValueChanged();
            await RefreshValidationStateAsync();
        }

        private void NotifyValueChanged()
        {
            string fieldName = ValueFieldName;
            if (fieldName != null)
                OnPropertyChanged(fieldName);

            OnPropertyChanged(nameof(StringValue));

            CheckHasValueChanged();

            OnValueChanged();
        }

        /// <summary>
        /// For example, previous true and now false raises HasValue; true and true raises nothing.
        /// </summary>
        protected void CheckHasValueChanged()
        {
            bool hasValue = HasValue;
            if (!_previousHasValue.HasValue || _previousHasValue.Value != hasValue)
            {
                _previousHasValue = hasValue;
                OnPropertyChanged(nameof(HasValue));
            }
        }

        protected virtual void OnValueChanged()
        {
            // Read-mode visibility depends on HasValue, so every value change reevaluates it.
            _visibilityConditionToken?.Reevaluate();
        }

        private void OnTypeStatusChanged(object sender, System.EventArgs e)
        {
            RefreshValidationState();
        }

        #region Overrides

        /// <summary>
        /// Undoes every subscription: replacement, field and type status through
        /// DetachFromCurrentDataObject, the aggregators, and the value colour chain.
        /// </summary>
        public override void OnUnload()
        {
            var replaceable = ContextItem as IContextItemWithReplaceableDataObject;
            if (replaceable != null)
            {
                replaceable.DataObjectReplaced -= ContextItemOnDataObjectReplaced;
            }

            DetachFromCurrentDataObject();

            ReadonlyAggregator.ValueChanged -= StateChanged;
            EnabledAggregator.ValueChanged -= StateChanged;

            UninitializeValueColor();

            base.OnUnload();
        }

        #endregion

        #region Caption

        /// <summary>
        /// Precedence: the widget's own caption, then the field's caption, then the fallback
        /// display name, else an empty string.
        /// </summary>
        protected virtual string GetFieldCaption()
        {
            if (!string.IsNullOrEmpty(Definition?.Caption))
                return Definition.Caption;

            if (Field != null)
                return Field?.Caption ?? string.Empty;

            return _fallbackFieldDefinition?.DisplayName ?? string.Empty;
        }

        #endregion

        #region StringValue

        public virtual string StringValue
        {
            get
            {
                // Uses the alternate definition when one is set; null while no field is bound.
                return (DisplayValueFieldDefinition != null)
                    ? Field?.GetDisplayValue(DisplayValueFieldDefinition, DisplayValueFormatOptions)
                    : Field?.GetDisplayValue(DisplayValueFormatOptions);
            }
        }

        #endregion

        #region DisplayValue

        /// <summary>
        /// Setting this raises no property change; StringValue is reread on the next value or
        /// format-option notification.
        /// </summary>
        public IFieldDefinition DisplayValueFieldDefinition { get; set; }

        public ValueFormatOptions DisplayValueFormatOptions
        {
            get { return _displayValueFormatOptions; }
            set
            {
                _displayValueFormatOptions = value;
                OnDisplayValueFormatOptionsChanged();
            }
        }

        protected virtual void OnDisplayValueFormatOptionsChanged()
        {
            OnPropertyChanged(nameof(StringValue));
        }

        #endregion

        #region VisibilityAggregator

        protected bool VisibleWhenEmpty
        {
            // True only for the DISABLED auto-hide mode; this is used as the "show even when
            // empty" flag in read mode.
            get { return Definition?.AutoHide == DSL.Model.Widget.Definition.Abstract.AutoHideMode.DISABLED; }
        }

        protected virtual bool VisibleInReadMode
        {
            // Read mode shows a field when it has a value, or when auto-hide is disabled even
            // though it is empty.
            get { return HasValue || VisibleWhenEmpty; }
        }

        protected virtual bool VisibleInEditMode
        {
            get { return true; }
        }

        /// <summary>
        /// Read mode needs a field with some right, read-mode visibility and passing the
        /// sensitivity check. Edit mode needs the same with edit-mode visibility, or a replaceable
        /// item that has no field yet. Any other mode hides the widget.
        /// </summary>
        private bool GetVisible()
        {
            switch (Mode)
            {
                case FormState.Read:
                    return Field != null &&
                           Field.Right > FieldRight.NoRight &&
                           VisibleInReadMode &&
                        IsVisibleByUserSensitivity();

                case FormState.Edit:
                    {
                        bool fieldVisible = Field != null &&
                                            Field.Right > FieldRight.NoRight &&
                                            VisibleInEditMode &&
                                            IsVisibleByUserSensitivity();

                        bool contextItemIsReplaceable = ContextItem != null && Field == null && _contextItemIsReplaceable;

                        return fieldVisible || contextItemIsReplaceable;
                    }
            }

            return false;
        }

        private bool IsVisibleByUserSensitivity()
        {
            // When either definition is missing, the field stays visible.
            if (FieldDefinition == null || DataObject?.ObjectTypeDefinition == null)
            {
                return true;
            }

            // A user-sensitive field is hidden when its object type is not user-sensitive.
            if (FieldDefinition.IsUserSensitive && !DataObject.ObjectTypeDefinition.IsUserSensitive)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region InputState

        /// <summary>
        /// Precedence is Disabled over ReadOnly over Editable. For example, an editable field on a
        /// non-primary item gives ReadOnly; with no field, IsEditable is false and the result is
        /// Disabled.
        /// </summary>
        public FieldInputState InputState
        {
            get
            {
                var state = Field?.InputState ?? FieldInputState.Editable;

                if (Disabled || !IsEditable || state == FieldInputState.Disabled)
                    return FieldInputState.Disabled;

                if (Readonly || !_contextItemIsPrimary || state == FieldInputState.ReadOnly)
                    return FieldInputState.ReadOnly;

                return FieldInputState.Editable;
            }
        }

        private void StateChanged(object sender, ConditionValueChangedArgs args)
        {
            NotifyFieldInputStateChange();
        }

        private void FieldInputStateChanged(object sender, FieldInputStateChangedEventArgs e)
        {
            NotifyFieldInputStateChange();
        }

        protected void NotifyFieldInputStateChange()
        {
            // FieldState is raised alongside InputState because the view may render both from the
            // same change.
            OnPropertyChanged(nameof(InputState));
            OnPropertyChanged(nameof(FieldState));
            OnFieldInputStateChanged();
        }

        protected virtual void OnFieldInputStateChanged()
        {
            // Button enabled states and validation both depend on InputState, so both are
            // refreshed.
            UpdateActionButtonStates();
            RefreshValidationState();
        }

        #endregion

        #region Action buttons

        /// <summary>
        /// Never null: an empty array stands in until the first button is added.
        /// </summary>
        public IReadOnlyList<FieldActionButtonViewModel> ActionButtons => (IReadOnlyList<FieldActionButtonViewModel>)_actionButtons ?? System.Array.Empty<FieldActionButtonViewModel>();

        public void AddActionButton(FieldActionButtonViewModel actionButton, int? insertPosition = null)
        {
            if (_actionButtons == null)
                _actionButtons = new List<FieldActionButtonViewModel>();

            // A position at or past the end appends; for example, with 2 buttons, position 5 adds
            // at the end.
            if (insertPosition.HasValue && insertPosition.Value < _actionButtons.Count)
                _actionButtons.Insert(insertPosition.Value, actionButton);
            else
                _actionButtons.Add(actionButton);

            // The property change is raised so the view reloads the button list.
            OnPropertyChanged(nameof(ActionButtons));
        }

        public void RemoveActionButton(FieldActionButtonViewModel actionButton)
        {
            // Raises a change only when the button was actually in the list.
            if (_actionButtons != null && _actionButtons.Remove(actionButton))
                OnPropertyChanged(nameof(ActionButtons));
        }

        protected virtual void UpdateActionButtonStates()
        {
            var state = InputState;
            foreach (var buttonViewModel in ActionButtons)
            {
                // Buttons are enabled only while the widget is Editable.
                buttonViewModel.Enabled = (state == FieldInputState.Editable);
            }

            UpdateActionButtonVisibilities();
        }

        /// <summary>
        /// Empty hook for subclasses that show or hide buttons by state.
        /// </summary>
        protected virtual void UpdateActionButtonVisibilities() { }

        #endregion

        #region Sub-label

        public string SublabelIcon
        {
            get { return _sublabelIcon; }
            private set
            {
                _sublabelIcon = value;
                OnPropertyChanged(nameof(SublabelIcon));
            }
        }

        public string SublabelText
        {
            get { return _sublabelText; }
            private set
            {
                _sublabelText = value;
                OnPropertyChanged(nameof(SublabelText));
            }
        }

        public bool IsSublabelVisible
        {
            get { return _isSublabelVisible; }
            private set
            {
                _isSublabelVisible = value;
                OnPropertyChanged(nameof(IsSublabelVisible));
            }
        }

        public Color SublabelTextColor
        {
            get { return _sublabelTextColor; }
            private set
            {
                _sublabelTextColor = value;
                OnPropertyChanged(nameof(SublabelTextColor));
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

        private async Task InitializeValueColorAsync()
        {
            // A chain is built only when the definition has a colour property.
            if (Definition.Color != null)
            {
                // Binds ValueColor to the colour script, evaluated in the owner form's script
                // context; that context is read through the lambda each time, so it may be null
                // when there is no owner form.
                _valueColorPropertyChain = await ValueEvaluatorPropertyChainBuilder.Create(MainThreadDispatcher)
                .For<FieldViewModel, Color?>(this, viewModel => viewModel.ValueColor)
                .To(ScriptEvaluatorFactory.CreateNullableForScriptableProperty<ColorProperty, Color>(
                        new ScriptContextProvider(() => OwnerForm?.ScriptContext),
                        Definition?.Color),
                    true)
                .ApplyAsync();
            }
        }

        private void UninitializeValueColor()
        {
            _valueColorPropertyChain?.Dispose();
        }

        #endregion

        #region FieldState

        /// <summary>
        /// Set by the validation display methods and raised again from NotifyFieldInputStateChange.
        /// </summary>
        public FieldState FieldState
        {
            get
            {
                return _fieldState;
            }
            set
            {
                _fieldState = value;
                OnPropertyChanged(nameof(FieldState));
            }
        }

        #endregion

        #region Validation

        protected virtual bool Mandatory
        {
            // True when the definition marks the field mandatory or the current type status
            // requires it.
            get { return GetMandatoryState(); }
        }

        protected virtual bool Recommended
        {
            get { return FieldDefinition?.Recommended ?? false; }
        }

        protected virtual bool CanRefreshValidationState
        {
            // Subclasses return false to stop RefreshValidationStateAsync from doing anything.
            get { return true; }
        }

        public void AddValidationIssue(ValidationIssue validationIssue)
        {
            if (_externalValidationIssues == null)
                _externalValidationIssues = new List<ValidationIssue>();

            // Duplicates, judged by the list's Contains, are ignored and trigger no refresh.
            if (_externalValidationIssues.Contains(validationIssue))
                return;

            _externalValidationIssues.Add(validationIssue);
            RefreshValidationState();
        }

        public void RemoveValidationIssue(ValidationIssue validationIssue)
        {
            if (_externalValidationIssues == null)
                return;

            // Validation is refreshed even when the issue was not in the list.
            _externalValidationIssues.Remove(validationIssue);
            RefreshValidationState();
        }

        /// <summary>
        /// Returns only the widget rule issue, not the field's own validation, as an already
        /// completed task.
        /// </summary>
        public Task<IEnumerable<ValidationIssue>> ValidateAsync()
        {
            var widgetValidationIssue = CalculateWidgetValidationIssue();
            return widgetValidationIssue == null
                ? Task.FromResult(Enumerable.Empty<ValidationIssue>())
                : Task.FromResult(widgetValidationIssue.Yield());
        }

        private bool GetMandatoryState()
        {
            return IsDefinedMandatory() || IsTypeStatusDependentMandatory();
        }

        private bool IsDefinedMandatory()
        {
            return FieldDefinition?.Mandatory ?? false;
        }

        private bool IsTypeStatusDependentMandatory()
        {
            if (DataObject == null || FieldDefinition == null)
                return false;

            // Asks the data object's type status whether this field name is mandatory for its
            // current status.
            return DataObject.TypeStatus.IsMandatoryFieldForCurrentTypeStatus(FieldDefinition.FieldName);
        }

        private bool IsTypeStatusDependentMandatoryField()
        {
            if (DataObject == null || FieldDefinition == null)
                return false;

            // Asks whether the field's mandatory state depends on type status at all; this decides
            // the type status subscription.
            return DataObject.TypeStatus.IsTypeStatusDependentMandatoryField(FieldDefinition.FieldName);
        }

        protected void RefreshValidationState()
        {
            // Fire-and-forget, so callers continue before the sub-label updates.
            RefreshValidationStateAsync().Forget();
        }

        private async Task RefreshValidationStateAsync()
        {
            // Validation is shown only in edit mode.
            if (Mode == FormState.Edit && CanRefreshValidationState)
            {
                // Both issues are computed inside the progress scope; the display is marshalled to
                // the main thread because it sets bound properties.
                await ExecuteWithProgressAsync(async () =>
                    {
                        var fieldValidationIssue = await GetFieldValidationIssueAsync();
                        var widgetValidationIssue = CalculateWidgetValidationIssue();

                        MainThreadDispatcher.Invoke(() => ShowValidationState(fieldValidationIssue, widgetValidationIssue));
                    });
            }
        }

        protected virtual ValidationIssue CalculateWidgetValidationIssue()
        {
            // A field that is not Editable has no widget issue.
            if (InputState != FieldInputState.Editable)
            {
                return null;
            }

            // A mandatory field without a value gives an error; a recommended one gives only a
            // warning; otherwise the first external issue, if any, is returned.
            if (Mandatory && !HasValue)
            {
                return new ValidationIssue(Field.Caption, ValidationIssueLevel.Error,
                    Strings.SublabelForSkippedMandatoryField);
            }

            if (Recommended && !HasValue)
            {
                return new ValidationIssue(
                    Field.Caption, ValidationIssueLevel.Warning, Strings.SublabelForSkippedRecommendedField);
            }

            return _externalValidationIssues?.FirstOrDefault();
        }

        /// <summary>
        /// Returns the top issue after sorting with the priority comparer, or null when there is no
        /// field, the field is not editable, or validation yields nothing.
        /// </summary>
        private async Task<ValidationIssue> GetFieldValidationIssueAsync()
        {
            if (Field == null || InputState != FieldInputState.Editable)
                return null;

            var issues = await Field.ValidateAsync(CoreDataValidationType.All);

            return issues
                .OrderBy(validationIssue => validationIssue, ValidationIssuePriorityComparer.Default)
                .FirstOrDefault();
        }

        private void ShowValidationState(ValidationIssue fieldValidationIssue, ValidationIssue widgetValidationIssue)
        {
            // InputState is checked again on the main thread, because it may have changed while
            // validation ran.
            if (InputState != FieldInputState.Editable)
            {
                ClearDisplayedValidationIssue();
                return;
            }

            if (fieldValidationIssue != null)
            {
                // The field's issue wins, except when it is only a warning and the widget's issue
                // is an error; for example, a field warning together with a missing mandatory
                // value shows the mandatory error.
                if (widgetValidationIssue != null &&
                    (fieldValidationIssue.Level == ValidationIssueLevel.Warning &&
                     widgetValidationIssue.Level == ValidationIssueLevel.Error))
                {
                    DisplayValidationIssue(widgetValidationIssue);
                    return;
                }

                DisplayValidationIssue(fieldValidationIssue);
                return;
            }

            if (widgetValidationIssue != null)
            {
                DisplayValidationIssue(widgetValidationIssue);
                return;
            }

            ClearDisplayedValidationIssue();
        }

        /// <summary>
        /// Warnings and errors set text, icon, colour and state together; any other level clears
        /// the sub-label.
        /// </summary>
        private void DisplayValidationIssue(ValidationIssue validationIssue)
        {
            switch (validationIssue.Level)
            {
                case ValidationIssueLevel.Warning:
                    SublabelText = validationIssue.Message;
                    SublabelIcon = "sublabel_warning_icon";
                    SublabelTextColor = Colors.WarningIndicatorColor;
                    FieldState = FieldState.Warning;
                    // The sub-label stays hidden when the issue message is empty.
                    IsSublabelVisible = !string.IsNullOrEmpty(SublabelText);
                    break;

                case ValidationIssueLevel.Error:
                    SublabelText = validationIssue.Message;
                    SublabelIcon = "sublabel_error_icon";
                    SublabelTextColor = Colors.ErrorIndicatorColor;
                    FieldState = FieldState.Error;
                    IsSublabelVisible = !string.IsNullOrEmpty(SublabelText);
                    break;

                default:
                    ClearDisplayedValidationIssue();
                    break;
            }
        }

        /// <summary>
        /// Restores the sub-label and field state to their defaults.
        /// </summary>
        private void ClearDisplayedValidationIssue()
        {
            SublabelText = string.Empty;
            SublabelIcon = string.Empty;
            SublabelTextColor = Colors.FieldWidgetCaption;
            IsSublabelVisible = false;
            FieldState = FieldState.Default;
        }

        private void FieldValidationStateChanged(object sender, System.EventArgs eventArgs)
        {
            RefreshValidationState();
        }

        #endregion

        /// <summary>
        /// Extensions reach the owner form's progress tracker here; it is null without an owner
        /// form.
        /// </summary>
        IProgressTracker IExtensibleFieldViewModel.ProgressTracker => OwnerForm?.ProgressTracker;

        /// <summary>
        /// No duplicate check. Extensions are told only about later attaches and detaches, not
        /// about a field that is already bound.
        /// </summary>
        public void RegisterExtension(IFieldWidgetExtension extension)
        {
            if (_extensions == null)
                _extensions = new List<IFieldWidgetExtension>();

            _extensions.Add(extension);
        }

        private void NotifyExtensionsOnAttach()
        {
            if (_extensions == null)
                return;

            foreach (var extension in _extensions)
            {
                // Each extension receives the newly bound data object.
                extension.OnFieldAttached(DataObject);
            }
        }

        private void NotifyExtensionsOnDetach()
        {
            if (_extensions == null)
                return;

            foreach (var extension in _extensions)
            {
                // Called from NotifyFieldDetaching before the field and data object references are
                // cleared.
                extension.OnFieldDetached();
            }
        }
    }
}
